/*
 * Builds the boss-stage background with id 4. OnLoaded applies the back, magic and light images,
 * starts a frame animation over the globe textures, and launches a coroutine that starts the
 * light's tween after one second. The tween alternates between the UP and DOWN entries by
 * replaying itself from its own completion callback. lightCurrentTween records which of the two is
 * playing.
 */
using Selririx.Moefan.Controllers.Background.Base;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Moefan.Managers;
using Selririx.Moefan.Views;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Background
{
	public class MagicCityBossController : BackgroundController
	{
		private enum ResourceNames
		{
			back,
			light1,
			magic1,
			globe1,
			globe2,
			globe3,
			globe4,
		}

        public Image back;
        public Image globe;
        public Image light;
        public Image magic;
        /// <summary>
        /// Null until DoStartLightAnimation sets it; the callback reads it to choose the next
        /// tween.
        /// </summary>
        private string lightCurrentTween = null;

		protected override long GetId()
		{
			return 4;
		}

		protected override AreaResourceManager.BackgroundType GetBackgroundType()
		{
			return AreaResourceManager.BackgroundType.Boss;
		}

		protected override List<string> LoadResourceTargets()
		{
			List<string> res = new List<string>();
            foreach(var rn in Enum<ResourceNames>.GetValues()){
            	res.Add(rn.ToString());
            }
            return res;
        }

		protected override void OnLoaded(Dictionary<string, Texture> resources){
        	SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
        	SetImageByTexture(magic, resources.GetValueOption(ResourceNames.magic1.ToString()).Get());
        	SetImageByTexture(light, resources.GetValueOption(ResourceNames.light1.ToString()).Get());

			// Frames run 1, 2, 3, 4, 3, 2, 1, so the globe steps forward and then back through the
			// same textures.
			var globeTextures = new Texture[]{
				resources.GetValueOption(ResourceNames.globe1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.globe2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.globe3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.globe4.ToString()).Get(),
				resources.GetValueOption(ResourceNames.globe3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.globe2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.globe1.ToString()).Get()
			};
			var globeAnimation = new SpriteAnimation(globe, globeTextures, 0.2f, 0f, false, 0f);
			StartCoroutine(globeAnimation.Animation());
            StartCoroutine(DoStartLightAnimation());
        }

        private IEnumerator DoStartLightAnimation()
        {
            yield return new WaitForSeconds(1f);
            // Expects a BasicTweenPlayer already attached to the light's GameObject; this code
            // does not add one.
            var tweenPlayer = light.gameObject.GetComponent<BasicTweenPlayer>();
            //初めにUPを流す
            lightCurrentTween = "UP";
            tweenPlayer.Play(lightCurrentTween, LightAnimationCallback);
        }

        private void LightAnimationCallback()
        {
            //流終わったら現在のLightと逆のを流す
            if (lightCurrentTween == "UP")
            {
                lightCurrentTween = "DOWN";
            }
            else
            {
                lightCurrentTween = "UP";
            }

            // Passing this method as the callback again is what keeps the UP/DOWN alternation
            // running indefinitely.
            var tweenPlayer = light.gameObject.GetComponent<BasicTweenPlayer>();
            tweenPlayer.Play(lightCurrentTween, LightAnimationCallback);
        }

	}
}
