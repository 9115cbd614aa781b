/*
 * Sets up the usual world's normal background from textures loaded by name. LoadResourceTargets
 * lists every ResourceNames member as a string, and OnLoaded reads the same keys. Three still
 * layers go through SetImageByTexture. The airplane gets its texture on its material and an added
 * offset-animation component. Two TV screens each get their own three-frame SpriteAnimation,
 * started as separate coroutines on this component. It returns id 6, like
 * UsualWorldBossController, and reports the Normal background type.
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
    public class UsualWorldNormalController : BackgroundController
    {
        /// <summary>
        /// Ten names; the tv1 and tv2 groups each hold three frames for their own screen.
        /// </summary>
        private enum ResourceNames
        {
            airplane,
            back,
            cloud,
            middle,
            tv1_1,
            tv1_2,
            tv1_3,
            tv2_1,
            tv2_2,
            tv2_3,
        }

        public Image back;
        public Image cloud;
        public Image middle;
        public Image airplane;
        public Image tv1Animation;
        public Image tv2Animation;

        /// <summary>
        /// Same id as the usual world boss controller; GetBackgroundType tells them apart.
        /// </summary>
        protected override long GetId()
        {
            return 6;
        }

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Normal;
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

            // The airplane texture goes on the Image's material, not through SetImageByTexture,
            // and no wrap mode is set, so it keeps its imported one.
            airplane.material.mainTexture = resources.GetValueOption(ResourceNames.airplane.ToString()).Get();

            // Horizontal speed 0.005 with zero vertical speed and zero start offsets, the same
            // settings as the boss variant.
            var airplaneAnimation = airplane.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            airplaneAnimation.uSpeed = 0.005f;
            airplaneAnimation.vSpeed = 0.0f;
            airplaneAnimation.defaultU = 0.0f;
            airplaneAnimation.defaultV = 0.0f;

            // Each screen has its own frame array and SpriteAnimation instance, so the two run as
            // separate coroutines.
            var textures1 = new Texture[]
            {
                resources.GetValueOption(ResourceNames.tv1_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.tv1_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.tv1_3.ToString()).Get(),
            };

            // The local name shadows the field, so this.tv1Animation refers to the Image; the same
            // applies to tv2 below.
            var tv1Animation = new SpriteAnimation(this.tv1Animation, textures1, 1.0f);
            StartCoroutine(tv1Animation.Animation());

            var textures2 = new Texture[]
            {
                resources.GetValueOption(ResourceNames.tv2_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.tv2_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.tv2_3.ToString()).Get(),
            };

            var tv2Animation = new SpriteAnimation(this.tv2Animation, textures2, 1.0f);
            StartCoroutine(tv2Animation.Animation());
        }
    }
}
