/*
 * Sets up the usual world's boss background from textures loaded by name. LoadResourceTargets
 * lists every ResourceNames member as a string, and OnLoaded reads those keys back. Three still
 * layers go through SetImageByTexture. The airplane gets its texture on its material and an added
 * offset-animation component. Three TV frames drive a SpriteAnimation coroutine on this component.
 * It returns id 6, like UsualWorldNormalController, and reports the Boss background type.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
    public class UsualWorldBossController : BackgroundController
    {
        /// <summary>
        /// Requests seven names in declaration order; each one is read back in OnLoaded as a
        /// dictionary key.
        /// </summary>
        private enum ResourceNames
        {
            airplane,
            back,
            cloud,
            middle,
            tv_1,
            tv_2,
            tv_3,
        }

        public Image back;
        public Image cloud;
        public Image middle;
        public Image airplane;
        public Image tvAnimation;

        /// <summary>
        /// Shares this id with the usual world normal controller; the background type separates
        /// them.
        /// </summary>
        protected override long GetId()
        {
            return 6;
        }

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Boss;
        }

        protected override List<string> LoadResourceTargets()
        {
            var resourceNames = new List<string>();

            foreach (var resourceName in Enum<ResourceNames>.GetValues())
            {
                resourceNames.Add(resourceName.ToString());
            }

            return resourceNames;
        }

        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            SetImageByTexture(cloud, resources.GetValueOption(ResourceNames.cloud.ToString()).Get());
            SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());

            // No wrap mode is set on this texture, so it keeps its imported wrap mode while the
            // offset animation below runs.
            airplane.material.mainTexture = resources.GetValueOption(ResourceNames.airplane.ToString()).Get();

            // Only the horizontal speed, 0.005, is non-zero; both start offsets are zero.
            var airplaneAnimation = airplane.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            airplaneAnimation.uSpeed = 0.005f;
            airplaneAnimation.vSpeed = 0.0f;
            airplaneAnimation.defaultU = 0.0f;
            airplaneAnimation.defaultV = 0.0f;

            // Three frames, played in tv_1, tv_2, tv_3 order.
            var textures = new Texture[]
            {
                resources.GetValueOption(ResourceNames.tv_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.tv_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.tv_3.ToString()).Get(),
            };

            // The local variable shadows the tvAnimation field, hence this.tvAnimation for the
            // Image. Only one 1.0 argument follows the frames, unlike the two values passed for
            // waves, fish and jellies.
            var tvAnimation = new SpriteAnimation(this.tvAnimation, textures, 1.0f);
            StartCoroutine(tvAnimation.Animation());
        }
    }
}
