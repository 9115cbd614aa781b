/*
 * Builds the spa world's normal background from textures looked up by name. LoadResourceTargets
 * turns every ResourceNames member into its string name. OnLoaded reads the received dictionary
 * under those same strings, so the enum is the one list that ties what is requested to what is
 * looked up. Still layers go through SetImageByTexture. The steam layer gets its texture on its
 * material plus an added offset-animation component. The seven wave frames feed a SpriteAnimation
 * that runs as a coroutine on this component.
 */
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
    public class SpaWorldNormalController : BackgroundController
    {
        /// <summary>
        /// Member names are used verbatim as resource keys, so renaming a member changes both the
        /// texture requested and the key read in OnLoaded.
        /// </summary>
        private enum ResourceNames
        {
            fore,
            back,
            steam,
            wave_1,
            wave_2,
            wave_3,
            wave_4,
            wave_5,
            wave_6,
            wave_7,
        }

        public Image fore;
        public Image back;
        public Image steam;
        public Image wave;

        protected override long GetId()
        {
            return 3;
        }

        protected override Managers.AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return Managers.AreaResourceManager.BackgroundType.Normal;
        }

        /// <summary>
        /// Yields ten names in declaration order: fore, back, steam, then wave_1 through wave_7.
        /// </summary>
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
            SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());

            // The steam texture goes on the Image's material rather than through
            // SetImageByTexture, so the offset animation added below has a material texture to
            // work on.
            steam.material.mainTexture = resources.GetValueOption(ResourceNames.steam.ToString()).Get();
            // With Repeat wrapping, texture coordinates outside 0..1 tile the image instead of
            // clamping to its edge pixels.
            steam.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

            // A new component is added on each call; only the horizontal speed is non-zero and
            // both start offsets are zero.
            var steamAnimation = steam.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            steamAnimation.uSpeed = 0.01f;
            steamAnimation.vSpeed = 0.0f;
            steamAnimation.defaultU = 0.0f;
            steamAnimation.defaultV = 0.0f;

            // The frames are listed explicitly, so playback order is this array's order (wave_1 to
            // wave_7), not the enum's.
            var textures = new Texture[]
            {
                resources.GetValueOption(ResourceNames.wave_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.wave_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.wave_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.wave_4.ToString()).Get(),
                resources.GetValueOption(ResourceNames.wave_5.ToString()).Get(),
                resources.GetValueOption(ResourceNames.wave_6.ToString()).Get(),
                resources.GetValueOption(ResourceNames.wave_7.ToString()).Get(),
            };

            var animation = new SpriteAnimation(wave, textures, 0.1f, 3.0f);
            // The coroutine runs on this MonoBehaviour, so Unity stops it when this object is
            // disabled or destroyed.
            StartCoroutine(animation.Animation());
        }
    }
}
