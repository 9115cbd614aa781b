/*
 * Builds the sky tree boss background once its textures load. It sets four static layers, a cloud
 * layer whose material texture is moved by an offset animation, and a four-frame waterfall
 * animation. The enum drives both the resource list and the lookup keys. It reports id 1 with the
 * Boss type, the same id the sky tree normal controller uses with Normal.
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
    public class SkyTreeWorldBossController : BackgroundController
    {
        public Image fore;
        public Image back;
        public Image cloud;
        public Image middle;
        public Image waterfallBase;
        public Image waterfallAnimation;

        private enum ResourceNames
        {
            fore,
            back,
            cloud,
            middle,
            waterfall_base,
            waterfall_1,
            waterfall_2,
            waterfall_3,
            waterfall_4
        }

        protected override long GetId()
        {
            return 1;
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
            SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
            SetImageByTexture(waterfallBase, resources.GetValueOption(ResourceNames.waterfall_base.ToString()).Get());

            // クラウド部分のアニメーション開始
            cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
            // Repeat wrap makes UV coordinates outside 0 to 1 tile the texture instead of clamping
            // to its edge pixels, which keeps the cloud filled as its offset moves past 1. The
            // setting is made on the texture object itself, so anything else drawing this texture
            // sees it too.
            cloud.material.mainTexture.wrapMode = TextureWrapMode.Repeat;
            // The offset component is added at runtime and configured with only uSpeed nonzero
            // (0.01) and a starting offset of (0, 0).
            ImageMaterialOffsetAnimation imageMaterialOffsetAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
            imageMaterialOffsetAnimation.uSpeed = 0.01f;
            imageMaterialOffsetAnimation.vSpeed = 0.0f;
            imageMaterialOffsetAnimation.defaultU = 0;
            imageMaterialOffsetAnimation.defaultV = 0;

            // Frames waterfall_1 to waterfall_4 in order. SpriteAnimation gets 0.2f here, where
            // the sky tree normal background passes 0.1f.
            var waterfallAnimationResources = new UnityEngine.Texture[]
            {
                resources.GetValueOption(ResourceNames.waterfall_1.ToString()).Get(),
                resources.GetValueOption(ResourceNames.waterfall_2.ToString()).Get(),
                resources.GetValueOption(ResourceNames.waterfall_3.ToString()).Get(),
                resources.GetValueOption(ResourceNames.waterfall_4.ToString()).Get()
            };
            SpriteAnimation spriteAnimation = new SpriteAnimation(waterfallAnimation, waterfallAnimationResources, 0.2f, 0, false);
            StartCoroutine(spriteAnimation.Animation());
        }
    }
}
