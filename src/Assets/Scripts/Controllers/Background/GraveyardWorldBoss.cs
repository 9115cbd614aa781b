/*
 * Builds the boss-stage background with id 2 from sixteen textures requested through
 * LoadResourceTargets. OnLoaded applies the static back, middle and lantern base layers. It gives
 * the cloud layer a material texture with a horizontal offset animation. It then starts four
 * coroutine animations: fade-based lantern and foreground fire, and frame-swapped illumination and
 * background fire. Each animated layer gets its own texture array, and each fade animation is
 * handed both a main and a sub image.
 */
using Selririx.Moefan.Controllers.Background.Base;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Selririx.Moefan.Managers;
using Selririx.Moefan.Views;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.Background
{
	public class GraveyardWorldBossController : BackgroundController
	{
		/// <summary>
		/// Names are the texture keys, and every member is requested, including frames that are
		/// used only inside the animation arrays.
		/// </summary>
		private enum ResourceNames
		{
			middle,
			back,
			cloud,
			fire_back_1,
			fire_back_2,
			fire_fore_1,
			fire_fore_2,
			fire_fore_3,
			illumination_1,
			illumination_2,
			illumination_3,
			illumination_4,
			lantern_1,
			lantern_2,
			lantern_3,
			lantern_base,
		}

		public Image cloud;
        public Image back;
		public Image middle;
		public Image lanternBase;
		public Image lanternAnimation;
		public Image lanternSubAnimation;
		public Image illuminationAnimation;
        public Image fireForeAnimation;
        public Image fireForeSubAnimation;
        public Image fireBackAnimation;

		protected override long GetId()
		{
			return 2;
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

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
        	SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
        	SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
            SetImageByTexture(lanternBase, resources.GetValueOption(ResourceNames.lantern_base.ToString()).Get());
            // Unlike the other layers, the cloud texture is assigned as the material's main
            // texture rather than through SetImageByTexture.
            cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();

            var uvAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            // uSpeed 0.01 with vSpeed 0 moves the offset only along U, starting from (0, 0).
            uvAnimation.uSpeed = 0.01f;
            uvAnimation.vSpeed = 0f;
            uvAnimation.defaultU = 0f;
            uvAnimation.defaultV = 0f;

            // lantern_2 is listed twice, so the sequence reads 1, 2, 3, 2 and steps back through
            // the middle frame after the third.
            var lanternTextures = new Texture[]{
				resources.GetValueOption(ResourceNames.lantern_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.lantern_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.lantern_3.ToString()).Get(),
				resources.GetValueOption(ResourceNames.lantern_2.ToString()).Get()
			};
			// Takes a main and a sub image; its timing arguments are 3f and 2f, against 1f and 2f
			// for the foreground fire below.
			var lanternAnimation = new FadeSpriteAnimation(this.lanternAnimation, this.lanternSubAnimation, lanternTextures, 3f, 2f);
			StartCoroutine(lanternAnimation.Animation());

			var illuminationTextures = new Texture[]{
				resources.GetValueOption(ResourceNames.illumination_1.ToString()).Get(),
				resources.GetValueOption(ResourceNames.illumination_2.ToString()).Get(),
				resources.GetValueOption(ResourceNames.illumination_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.illumination_4.ToString()).Get()
            };
            // Passes 0.2f where the background fire passes 1f; the remaining arguments are the
            // same.
            var illuminationAnime = new SpriteAnimation(illuminationAnimation, illuminationTextures, 0.2f, 0f, false, 0f);
            StartCoroutine(illuminationAnime.Animation());

            // The three foreground fire frames run in plain order, unlike the lantern's mirrored
            // sequence.
            var fireForeTextures = new Texture[]{
                resources.GetValueOption(ResourceNames.fire_fore_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fire_fore_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fire_fore_3.ToString()).Get()
            };
            var fireForeAnime = new FadeSpriteAnimation(fireForeAnimation, fireForeSubAnimation, fireForeTextures, 1f, 2f);
            StartCoroutine(fireForeAnime.Animation());

            var fireBackTextures = new Texture[]{
                resources.GetValueOption(ResourceNames.fire_back_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fire_back_2.ToString()).Get()
            };
            var fireBackAnime = new SpriteAnimation(fireBackAnimation, fireBackTextures, 1f, 0f, false, 0f);
            StartCoroutine(fireBackAnime.Animation());

        }


	}
}
