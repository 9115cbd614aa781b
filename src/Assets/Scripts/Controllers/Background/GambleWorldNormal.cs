/*
 * Drives the normal-stage background with id 9. It shares its resource names and reel logic with
 * the boss version but uses a fever rate of 0.2. OnLoaded paints the backdrop and reel frame from
 * the loaded textures, starts the endless reel coroutine, and then calls ReadCoins, which hides
 * the coin image.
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
	public class GambleWorldNormalController : BackgroundController
	{
		/// <summary>
		/// Member names double as texture keys, and the set matches the boss background's.
		/// </summary>
		private enum ResourceNames
		{
			back,
            reel_fail,
            reel_fever,
            reel_progress,
            reel_frame,
		}

		private enum AddResourceNames
		{
			coin1,
			coin2,
			coin3,
			coin4,
		}

        public Image back;
		public Image reel;
		public Image reelFrame;
		public Image coin;

		protected override long GetId()
		{
			return 9;
		}

		protected override AreaResourceManager.BackgroundType GetBackgroundType()
		{
			// Same id 9 as the boss controller; the Normal type is what tells the two apart.
			return AreaResourceManager.BackgroundType.Normal;
		}

		protected override List<string> LoadResourceTargets()
		{
			List<string> res = new List<string>();
            foreach(var rn in Enum<ResourceNames>.GetValues()){
            	res.Add(rn.ToString());
            }
            return res;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
        	SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
        	SetImageByTexture(reelFrame, resources.GetValueOption(ResourceNames.reel_frame.ToString()).Get());
        	// The order progress, fever, fail must match ReelAnimation's parameters.
        	StartCoroutine(ReelAnimation(reel, resources.GetValueOption(ResourceNames.reel_progress.ToString()).Get(), resources.GetValueOption(ResourceNames.reel_fever.ToString()).Get(), resources.GetValueOption(ResourceNames.reel_fail.ToString()).Get()));
            ReadCoins();
        }

        private IEnumerator ReelAnimation(Image target, Texture progress, Texture fever, Texture fail)
        {
        	SetImageByTexture(target, fail);
        	// A roll at or below 0.2 shows fever: a roll of 0.15 ends on fever and 0.7 on fail, so
        	// roughly one spin in five shows fever.
        	var feverRate = 0.2f;

            while (true)
            {
                // Six-second cycle: 3 s on the previous result, then 3 s on progress before the
                // next roll.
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

			coin.gameObject.SetActive(false);
		}

		private IEnumerator StartCoinAnime()
		{
			// Waits one second before making the coin image visible again.
			yield return new WaitForSeconds(1f);
			coin.gameObject.SetActive(true);
		}
	}
}
