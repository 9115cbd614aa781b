/*
 * Sets up the magic city normal background once its textures are loaded. Three static layers get a
 * texture each, the globe image runs a frame animation, and the light image loops between two
 * tweens. LoadResourceTargets requests every enum member by name, and OnLoaded reads the textures
 * back under those same names before starting two coroutines. The light loop works by
 * LightAnimationCallback restarting BasicTweenPlayer with the opposite tween each time one ends,
 * while lightCurrentTween holds the name of the tween now playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Background
{
    public class MagicCityNormalController : BackgroundController
    {
        public Image back;
        public Image globe;
        public Image light;
        public Image magic;

        /// <summary>
        /// Holds the name of the tween the light's BasicTweenPlayer is playing, "UP" or "DOWN". The
        /// callback reads it to choose the next tween.
        /// </summary>
        private string lightCurrentTween;

        /// <summary>
        /// Each member name is both a requested resource and the key OnLoaded looks its texture up
        /// by, so renaming a member changes both.
        /// </summary>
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

        protected override long GetId()
        {
            return 4;
        }

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Normal;
        }

        protected override List<string> LoadResourceTargets()
        {
            var pathList = new List<string>();
            foreach (var r in Enum<ResourceNames>.GetValues())
            {
                pathList.Add(r.ToString());
            }

            return pathList;
        }

        protected override void OnLoaded(Dictionary<string, UnityEngine.Texture> resources)
        {
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            SetImageByTexture(magic, resources.GetValueOption(ResourceNames.magic1.ToString()).Get());
            SetImageByTexture(light, resources.GetValueOption(ResourceNames.light1.ToString()).Get());

            // The frames run 1, 2, 3, 4 and then 3, 2, 1, seven entries in all, so the globe plays
            // forward and then in reverse, with globe1 as both the first and the last entry.
            var globeResources = new UnityEngine.Texture[]
            {
                resources.GetValueOption(ResourceNames.globe1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe4.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.globe1.ToString()).Get(),
            };
            SpriteAnimation spriteAnimation = new SpriteAnimation(globe, globeResources, 0.2f, 0, false);
            StartCoroutine(spriteAnimation.Animation());
            // This runs alongside the globe coroutine, and the light only starts after this
            // coroutine's one-second wait.
            StartCoroutine(DoStartLightAnimation());
        }

        private IEnumerator DoStartLightAnimation()
        {
            yield return new WaitForSeconds(1.0f);
            var tweenPlayer = light.gameObject.GetComponent<BasicTweenPlayer>();
            lightCurrentTween = "UP";
            tweenPlayer.Play(lightCurrentTween, LightAnimationCallback);
        }

        /// <summary>
        /// Flips the tween name, so "UP" becomes "DOWN" and any other value becomes "UP". It then
        /// replays with itself as the callback, so the two tweens keep alternating for as long as
        /// the player calls back.
        /// </summary>
        private void LightAnimationCallback()
        {
            if (lightCurrentTween == "UP")
            {
                lightCurrentTween = "DOWN";
            }
            else
            {
                lightCurrentTween = "UP";
            }

            var tweenPlayer = light.gameObject.GetComponent<BasicTweenPlayer>();
            tweenPlayer.Play(lightCurrentTween, LightAnimationCallback);
        }
    }
}
