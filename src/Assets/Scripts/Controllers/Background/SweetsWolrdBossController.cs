/*
 * Sets up the sweets world's boss background from textures loaded by name. LoadResourceTargets
 * turns every ResourceNames member into a requested resource name, and OnLoaded reads back the
 * same keys. Five still layers go through SetImageByTexture. Six fish frames drive one
 * SpriteAnimation and a six-entry jelly list drives a second one, each started as a coroutine on
 * this component. It returns the same id, 7, as SweetsWolrdNormalController; it differs by
 * reporting the Boss background type and by having no cloud layer.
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
    public class SweetsWolrdBossController : BackgroundController
    {
        /// <summary>
        /// Each member is both a requested resource name and a dictionary key in OnLoaded, so
        /// adding a texture means adding a member here and a lookup below.
        /// </summary>
        private enum ResourceNames
        {
            back,
            fore,
            middle,
            back_jelly_back,
            back_jelly_fore,
            back_jelly_1,
            back_jelly_2,
            back_jelly_3,
            fish_0,
            fish_1,
            fish_2,
            fish_3,
            fish_4,
            fish_5,
        }

        public Image back;
        public Image jellyBack;
        public Image jellyFore;
        public Image middle;
        public Image fore;
        public Image fishs;
        public Image jellies;

        /// <summary>
        /// Shares this id with the normal sweets controller; GetBackgroundType is what separates
        /// the two.
        /// </summary>
        protected override long GetId()
        {
            return 7;
        }

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Boss;
        }

        /// <summary>
        /// Requests 14 names in enum order, from back through fish_5.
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

        /// <summary>
        /// The still layers are assigned first, in the order back, jellyBack, jellyFore, middle,
        /// fore; the two animations start only after them.
        /// </summary>
        protected override void OnLoaded(Dictionary<string, Texture> resources)
        {
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
            SetImageByTexture(jellyBack, resources.GetValueOption(ResourceNames.back_jelly_back.ToString()).Get());
            SetImageByTexture(jellyFore, resources.GetValueOption(ResourceNames.back_jelly_fore.ToString()).Get());
            SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
            SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());

            // Fish frames play in fish_0 to fish_5 order, as listed here.
            var fishTextures = new Texture[]
            {
                resources.GetValueOption(ResourceNames.fish_0.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fish_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fish_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fish_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fish_4.ToString()).Get(),
                resources.GetValueOption(ResourceNames.fish_5.ToString()).Get(),
            };

            var fishAnimation = new SpriteAnimation(fishs, fishTextures, 0.1f, 3.0f);
            StartCoroutine(fishAnimation.Animation());

            // Only three jelly textures exist. The list reuses them as 1, 2, 3, 2, 3, 1, so each
            // texture appears twice per pass and the list ends on the frame it began with.
            var jellyTextures = new Texture[]
            {
                resources.GetValueOption(ResourceNames.back_jelly_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.back_jelly_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.back_jelly_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.back_jelly_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.back_jelly_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.back_jelly_1.ToString()).Get(),
            };

            // Unlike the fish animation, this one is given 6.0 and an extra true argument; both go
            // straight to SpriteAnimation.
            var jellyAnimation = new SpriteAnimation(jellies, jellyTextures, 0.1f, 6.0f, true);
            StartCoroutine(jellyAnimation.Animation());
        }
    }
}
