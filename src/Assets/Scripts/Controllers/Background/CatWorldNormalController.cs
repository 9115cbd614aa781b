/*
 * Normal variant of area background 5, with the same loading path as the boss variant but a
 * different set of layers. It has static fore, back, big cat and two small cat layers, and a
 * horizontally scrolling cloud. Three looping frame animations drive the big cat body and the two
 * cat tails.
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

  public class CatWorldNormalController : BackgroundController
  {

    public Image trimingImage;
    public Image back;
    public Image cloud;
    public Image bigCat;
    public Image bigCatBody;
    public Image fore;
    public Image catA;
    public Image catB;
    public Image catATail;
    public Image catBTail;

    protected override long GetId()
    {
      // Shares id 5 with CatWorldBossController; GetBackgroundType is what selects the normal
      // texture set.
      return 5;
    }

    protected override AreaResourceManager.BackgroundType GetBackgroundType()
    {
      return AreaResourceManager.BackgroundType.Normal;
    }
    
    /// <summary>
    /// Each member is both requested from AreaResourceManager and looked up by name in OnLoaded, so
    /// the enum and OnLoaded must be kept in step.
    /// </summary>
    private enum ResourceNames {
      back,
      cloud,
      fore,
      big_cat_body,
      big_cat_1,
      big_cat_2,
      big_cat_3,
      cat_a,
      cat_b,
      cat_a_1,
      cat_a_2,
      cat_a_3,
      cat_a_4,
      cat_b_1,
      cat_b_2,
      cat_b_3,
      cat_b_4,
    }

    protected override List<string> LoadResourceTargets()
    {
      var resources = new List<string>();
      foreach (ResourceNames resourceName in Enum<ResourceNames>.GetValues())
      {
        resources.Add(resourceName.ToString());
      }
      return resources;
    }

    protected override Image GetImage()
    {
      // Loading hides trimingImage's children and shows them again afterwards.
      return trimingImage;
    }

    protected override void OnLoaded(Dictionary<string, Texture> resources)
    {
      SetImageByTexture(fore, resources.GetValueOption(ResourceNames.fore.ToString()).Get());
      SetImageByTexture(back, resources.GetValueOption(ResourceNames.back.ToString()).Get());
      SetImageByTexture(bigCat, resources.GetValueOption(ResourceNames.big_cat_body.ToString()).Get());
      SetImageByTexture(catA, resources.GetValueOption(ResourceNames.cat_a.ToString()).Get());
      SetImageByTexture(catB, resources.GetValueOption(ResourceNames.cat_b.ToString()).Get());
      // As in the boss scene, the cloud reuses its material and sets Repeat wrap. uSpeed 0.005
      // with vSpeed 0 then moves it only horizontally.
      cloud.material.mainTexture = resources.GetValueOption(ResourceNames.cloud.ToString()).Get();
      cloud.material.mainTexture.wrapMode = TextureWrapMode.Repeat;

      var imageAnimation = cloud.gameObject.AddComponent<ImageMaterialOffsetAnimation>();
      imageAnimation.uSpeed = 0.005f;
      imageAnimation.vSpeed = 0f;
      imageAnimation.defaultU = 0f;
      imageAnimation.defaultV = 0f;

      // Frames 1, 2, 3, 2 play forward and back, so looping to frame 1 has no jump.
      var bigCatBodyTextures = new Texture[4] {
        resources.GetValueOption(ResourceNames.big_cat_1.ToString()).Get(),
        resources.GetValueOption(ResourceNames.big_cat_2.ToString()).Get(),
        resources.GetValueOption(ResourceNames.big_cat_3.ToString()).Get(),
        resources.GetValueOption(ResourceNames.big_cat_2.ToString()).Get(),
      };
      var bigCatAnimation = new SpriteAnimation(bigCatBody, bigCatBodyTextures, 0.3f, 0f, true);
      StartCoroutine(bigCatAnimation.Animation());

      // Frames 1, 2, 3, 4, 3, 2 give the tail a ping-pong swing. The loop then returns from 2 to
      // 1, a single step like every other.
      var catATextures = new Texture[6] {
        resources.GetValueOption(ResourceNames.cat_a_1.ToString()).Get(),
        resources.GetValueOption(ResourceNames.cat_a_2.ToString()).Get(),
        resources.GetValueOption(ResourceNames.cat_a_3.ToString()).Get(),
        resources.GetValueOption(ResourceNames.cat_a_4.ToString()).Get(),
        resources.GetValueOption(ResourceNames.cat_a_3.ToString()).Get(),
        resources.GetValueOption(ResourceNames.cat_a_2.ToString()).Get(),
      };
      var catATailAnimation = new SpriteAnimation(catATail, catATextures, 0.1f, 3f, true);
      StartCoroutine(catATailAnimation.Animation());

      var catBTextures = new Texture[6] {
        resources.GetValueOption(ResourceNames.cat_b_1.ToString()).Get(),
        resources.GetValueOption(ResourceNames.cat_b_2.ToString()).Get(),
        resources.GetValueOption(ResourceNames.cat_b_3.ToString()).Get(),
        resources.GetValueOption(ResourceNames.cat_b_4.ToString()).Get(),
        resources.GetValueOption(ResourceNames.cat_b_3.ToString()).Get(),
        resources.GetValueOption(ResourceNames.cat_b_2.ToString()).Get(),
      };
      // Cat B's animation differs from cat A's only in its fourth argument, 6f against 3f, so the
      // two tails are not set up identically.
      var catBTailAnimation = new SpriteAnimation(catBTail, catBTextures, 0.1f, 6f, true);
      StartCoroutine(catBTailAnimation.Animation());
    }
  }

}
