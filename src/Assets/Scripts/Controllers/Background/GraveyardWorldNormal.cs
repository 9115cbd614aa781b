/*
 * Builds the normal-stage background with id 2 from just two textures. The back image is applied
 * directly. The cloud texture goes onto the cloud image's material, which then gets an offset
 * animation component with the same settings as the boss version.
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
	public class GraveyardWorldNormalController : BackgroundController
	{
		private enum ResourceNames
		{
			back,
			cloud
		}

		public Image cloud;
        public Image back;

		protected override long GetId()
		{
			return 2;
		}

		protected override AreaResourceManager.BackgroundType GetBackgroundType()
		{
			return AreaResourceManager.BackgroundType.Normal;
		}

		protected override List<string> LoadResourceTargets()
		{
			List<string> res = new List<string>();
            // The two names are listed explicitly instead of iterating the enum, so a new
            // ResourceNames member would also have to be added here to be loaded.
            res.Add(ResourceNames.back.ToString());
            res.Add(ResourceNames.cloud.ToString());
            return res;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
        	SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();

            var uvAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            uvAnimation.uSpeed = 0.01f;
            uvAnimation.vSpeed = 0f;
            uvAnimation.defaultU = 0f;
            uvAnimation.defaultV = 0f;
        }
	}
}
