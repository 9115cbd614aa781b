/*
 * Sets up the spa world boss background. Fore and back get static textures, the steam material's
 * texture is tiled and moved by an offset animation, and the lava image cycles through five
 * frames. The enum names drive the resource request list and also serve as lookup keys in
 * OnLoaded. It reports id 3 with the Boss type.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.Controllers.Background
{
    public class SpaWorldBossController : BackgroundController
    {
        public Image fore;
        public Image back;
        public Image steam;
        public Image lava;

        AreaResourceManager.BackgroundType bgType = AreaResourceManager.BackgroundType.Boss;

        private enum ResourceNames
        {
            fore,
            back,
            steam,
            lava_1,
            lava_2,
            lava_3,
            lava_4,
            lava_5,
        }

        protected override long GetId()
        {
            return 3;
        }

        protected override AreaResourceManager.BackgroundType GetBackgroundType()
        {
            return AreaResourceManager.BackgroundType.Boss;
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
            SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
            SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());

            // スチーム部分のアニメーション開始
            steam.material.mainTexture = resources.GetValueOption(ResourceNames.steam.ToString()).Get();
            // Repeat wrap makes the steam texture tile when UV offsets leave the 0 to 1 range,
            // rather than stretching its edge pixels. It is set on the texture object, so other
            // users of that texture share the setting.
            steam.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
            ImageMaterialOffsetAnimation imageMaterialOffsetAnimationOfSteam = steam.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            imageMaterialOffsetAnimationOfSteam.uSpeed = 0.01f;
            imageMaterialOffsetAnimationOfSteam.vSpeed = 0.0f;
            // Unlike the cloud layers in the other backgrounds, the steam starts at a u offset of
            // 0.1 rather than 0, with the same 0.01 uSpeed.
            imageMaterialOffsetAnimationOfSteam.defaultU = 0.1f;
            imageMaterialOffsetAnimationOfSteam.defaultV = 0;

            // 溶岩部分のアニメーション開始
            var lavaResources = new UnityEngine.Texture[]
            {
                resources.GetValueOption(ResourceNames.lava_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.lava_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.lava_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.lava_4.ToString()).Get(),
                resources.GetValueOption(ResourceNames.lava_5.ToString()).Get()
            };
            // Five frames, lava_1 to lava_5, in order. This call passes 3f as the fourth argument,
            // where every other background here passes 0.
            SpriteAnimation spriteAnimation = new SpriteAnimation(lava, lavaResources, 0.1f, 3f, false);
            StartCoroutine(spriteAnimation.Animation());
        }
    }
}
