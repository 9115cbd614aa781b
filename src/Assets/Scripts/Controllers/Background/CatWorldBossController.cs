/*
 * Boss variant of area background 5. It loads one texture per ResourceNames member and puts the
 * static layers on new materials. It also scrolls the cloud texture sideways and loops a
 * four-frame animation on the big cat body.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;

namespace Selririx.Moefan.Controllers.Background
{

  public class CatWorldBossController : BackgroundController
  {

    public Image trimingImage;
    public Image back;
    public Image cloud;
    public Image bigCat;
    public Image bigCatBody;
    public Image middle;
    public Image fore;

    protected override long GetId()
    {
      return 5;
    }

    protected override AreaResourceManager.BackgroundType GetBackgroundType()
    {
      return AreaResourceManager.BackgroundType.Boss;
    }
    
    private enum ResourceNames {
      back,
      cloud,
      middle,
      fore,
      big_cat_body,
      big_cat_a,
      big_cat_b,
      big_cat_c,
    }

    protected override List<string> LoadResourceTargets()
    {
      var resources = new List<string>();
      // Each enum member is requested under its member name, so adding a member adds a texture to
      // load.
      foreach (ResourceNames resourceName in Enum<ResourceNames>.GetValues())
      {
        resources.Add(resourceName.ToString());
      }
      return resources;
    }

    protected override Image GetImage()
    {
      // Returning trimingImage makes the base class hide and later show that image's children
      // around loading.
      return trimingImage;
    }

    protected override void OnLoaded(Dictionary<string, Texture> resources)
    {
      SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
      SetImageByTexture(middle, resources.GetValueOption(ResourceNames.middle.ToString()).Get());
      SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
      // The big_cat_body texture goes on bigCat, while bigCatBody receives the animated frames
      // below.
      SetImageByTexture(bigCat, resources.GetValueOption(ResourceNames.big_cat_body.ToString()).Get());
      // The cloud keeps its existing material and only swaps the texture. Repeat wrap lets the
      // offset animation scroll past the edge and keep tiling.
      cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
      cloud.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

      var imageAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
      imageAnimation.uSpeed = 0.005f;
      imageAnimation.vSpeed = 0f;
      imageAnimation.defaultU = 0f;
      imageAnimation.defaultV = 0f;

      // Frames a, b, c, b form a back-and-forth cycle, so looping from the last b back to a is a
      // single step like the others.
      var bigCatBodyTextures = new Texture[4] {
        resources.GetValueOption(ResourceNames.big_cat_a.ToString()).Get(),
        resources.GetValueOption(ResourceNames.big_cat_b.ToString()).Get(),
        resources.GetValueOption(ResourceNames.big_cat_c.ToString()).Get(),
        resources.GetValueOption(ResourceNames.big_cat_b.ToString()).Get(),
      };
      var bigCatAnimation = new SpriteAnimation(bigCatBody, bigCatBodyTextures, 0.3f, 0f, true);
      StartCoroutine(bigCatAnimation.Animation());
    }
  }

}
