/*
 * Drives the boss-stage background with id 9. After the base class loads the textures named in
 * ResourceNames, OnLoaded paints the backdrop and reel frame and starts an endless reel coroutine.
 * ReadCoins then loads the sixteen coin frames in a second pass. The reel cycles through its fail,
 * progress and fever images on a six-second beat. The two coin sprite animations are built in the
 * load callback, and their images stay hidden until one second after the animations start.
 */
using Selririx.Moefan.Controllers.Background.Base;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Moefan.Managers;
using Selririx.Moefan.Views;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Background
{
	public class GambleWorldBossController : BackgroundController
	{
		/// <summary>
		/// Each member name is used verbatim as a texture key, both when requesting resources and
		/// when reading them back, so renaming a member changes which asset is looked up.
		/// </summary>
		private enum ResourceNames
		{
			back,
            reel_fail,
            reel_fever,
            reel_progress,
            reel_frame,
		}

		/// <summary>
		/// Coin frames loaded separately by ReadCoins rather than through LoadResourceTargets,
		/// eight frames per coin: coin1_1 to coin1_8 and coin2_1 to coin2_8.
		/// </summary>
		private enum AddResourceNames
		{
			coin1_1,
			coin1_2,
			coin1_3,
			coin1_4,
			coin1_5,
			coin1_6,
			coin1_7,
			coin1_8,
			coin2_1,
			coin2_2,
			coin2_3,
			coin2_4,
			coin2_5,
			coin2_6,
			coin2_7,
			coin2_8,
		}

        public Image back;
		public Image reel;
		public Image reelFrame;
		public Image coin1;
		public Image coin2;

		protected override long GetId()
		{
			return 9;
		}

		protected override AreaResourceManager.BackgroundType GetBackgroundType()
		{
			return AreaResourceManager.BackgroundType.Boss;
		}

		protected override List<string> LoadResourceTargets()
		{
			List<string> res = new List<string>();
            // Each of the five ResourceNames members becomes a request, so a texture is needed for
            // every one of them.
            foreach(var rn in Enum<ResourceNames>.GetValues()){
            	res.Add(rn.ToString());
            }
            return res;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
        	SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
        	SetImageByTexture(reelFrame, resources.GetValueOption(ResourceNames.reel_frame.ToString()).Get());
        	// The textures are passed as progress, fever, fail to match ReelAnimation's parameter
        	// order; swapping them would show the wrong image at each step.
        	StartCoroutine(ReelAnimation(reel, resources.GetValueOption(ResourceNames.reel_progress.ToString()).Get(), resources.GetValueOption(ResourceNames.reel_fever.ToString()).Get(), resources.GetValueOption(ResourceNames.reel_fail.ToString()).Get()));
            ReadCoins();
        }

        private IEnumerator ReelAnimation(Image target, Texture progress, Texture fever, Texture fail)
        {
        	// The reel starts on the fail image and then loops forever: 3 s later it shows
        	// progress, and 3 s after that it rolls for fever or fail, so each result stays
        	// visible for 3 s before the next progress image.
        	SetImageByTexture(target, fail);
        	// Random.Range(0f, 1f) returns a value from 0 to 1 inclusive, so with a rate of 1 the
        	// comparison below is always true and every spin ends on fever.
        	var feverRate = 1f;

            while (true)
            {
                yield return new WaitForSeconds(3f);
                SetImageByTexture(target, progress);
                yield return new WaitForSeconds(3f);
                if(Random.Range(0f, 1f) <= feverRate){
                	SetImageByTexture(target, fever);
                }else{
                	SetImageByTexture(target, fail);
                }
            }
        }



        //-----------------------------------------//
        // フィーバー演出
        //-----------------------------------------//

        private void ReadCoins()
		{
			var resourceNames = new List<string>();
            foreach(var rn in Enum<AddResourceNames>.GetValues()){
            	resourceNames.Add(rn.ToString());
            }

            var resources = new Dictionary<string, Texture>();

			// Both coins are hidden before their frames are requested, so nothing is shown while
			// loading runs.
			coin1.gameObject.SetActive(false);
			coin2.gameObject.SetActive(false);

            // The callback reads from the same dictionary passed to LoadTextures, so it depends on
            // that coroutine having filled it before invoking the callback.
            StartCoroutine(LoadTextures(resourceNames, resources, () =>
			{
				var coin1Textures = new Texture[]{
					resources.GetValueOption(AddResourceNames.coin1_1.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_2.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_3.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_4.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_5.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_6.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_7.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin1_8.ToString()).Get()
				};
				var coin1Animation = new SpriteAnimation(coin1, coin1Textures, 0.1f, 0f, false, 0f);
				StartCoroutine(coin1Animation.Animation());

				var coin2Textures = new Texture[]{
					resources.GetValueOption(AddResourceNames.coin2_1.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_2.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_3.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_4.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_5.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_6.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_7.ToString()).Get(),
					resources.GetValueOption(AddResourceNames.coin2_8.ToString()).Get()
				};
				// Same arguments as coin1 except 0.4f in the fourth and sixth positions, where
				// coin1 passes 0f.
				var coin2Animation = new SpriteAnimation(coin2, coin2Textures, 0.1f, 0.4f, false, 0.4f);
				StartCoroutine(coin2Animation.Animation());

				// Started after both sprite animations so the coins are revealed only once they
				// are already animating.
				StartCoroutine(StartCoinAnime());
			}));
		}

		private IEnumerator StartCoinAnime()
		{
			// Keeps the coins hidden for one second after their animations begin, so their frames
			// are already cycling when they appear.
			yield return new WaitForSeconds(1f);
			coin1.gameObject.SetActive(true);
			coin2.gameObject.SetActive(true);
		}
	}
}
