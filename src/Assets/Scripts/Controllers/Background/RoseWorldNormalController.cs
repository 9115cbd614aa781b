/*
 * Sets up the rose world normal background: one static back layer plus a three-frame lava
 * animation. This is a subset of the boss version, which also has a middle layer. It shares id 8
 * with that controller and differs by reporting the Normal type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.Controllers.Background
{
    public class RoseWorldNormalController : BackgroundController
    {
        public Image back;
        public Image lavaAnimation;

        /// <summary>
        /// The enum names are both the resource names requested and the keys OnLoaded reads
        /// textures by.
        /// </summary>
        private enum ResourceNames
        {
            back,
            lava1,
            lava2,
            lava3,
        }

        protected override long GetId()
        {
            return 8;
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

            // The frames are lava1, lava2 and lava3 in order. The coroutine is started on this
            // component, so it runs only while this component's GameObject is active.
            var lavaResources = new UnityEngine.Texture[]
            {
                resources.GetValueOption(ResourceNames.lava1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.lava2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.lava3.ToString()).Get()
            };
            SpriteAnimation spriteAnimation = new SpriteAnimation(lavaAnimation, lavaResources, 0.2f, 0, false);
            StartCoroutine(spriteAnimation.Animation());
        }
    }
}
