/*
 * Loops through the textures with two stacked images: image shows one texture for displaySeconds,
 * then subImage, holding the next texture, fades in as image fades out over fadeSeconds, and the
 * new texture then moves onto image. Animation never ends, so it runs as a coroutine until its
 * caller stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
  /// <summary>
  /// 2枚のImageでテクスチャを順にクロスフェードさせるアニメーション.
  /// image に今のテクスチャを displaySeconds 表示し、subImage に次のテクスチャを fadeSeconds かけて重ねる.
  /// </summary>
  public class FadeSpriteAnimation
  {
    private Image image;
    private Image subImage;
    private Texture[] textures;
    private float displaySeconds;
    private float fadeSeconds;

    public FadeSpriteAnimation(Image image, Image subImage, Texture[] textures, float displaySeconds, float fadeSeconds)
    {
      this.image = image;
      this.subImage = subImage;
      this.textures = textures;
      this.displaySeconds = displaySeconds;
      this.fadeSeconds = fadeSeconds;
    }

    public IEnumerator Animation()
    {
      var material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
      var subMaterial = new Material(material);
      image.material = material;
      subImage.material = subMaterial;
      var color = image.color;
      var subColor = subImage.color;

      var index = 0;
      material.mainTexture = textures[index];
      SetAlpha(subImage, subColor, 0f);
      while (true)
      {
        yield return new WaitForSeconds(displaySeconds);

        // Wraps after the last texture: with three textures, index 2 gives next 0.
        var next = (index + 1) % textures.Length;
        subMaterial.mainTexture = textures[next];
        var time = 0f;
        while (time < fadeSeconds)
        {
          time += Time.deltaTime;
          // Clamped because a frame can overshoot: with fadeSeconds 1 and time 1.02, rate is 1.
          // With fadeSeconds 0 the loop is skipped and the swap is instant.
          var rate = Mathf.Clamp(time / fadeSeconds, 0f, 1f);
          SetAlpha(subImage, subColor, rate);
          SetAlpha(image, color, 1f - rate);
          yield return null;
        }

        index = next;
        material.mainTexture = textures[index];
        SetAlpha(image, color, 1f);
        SetAlpha(subImage, subColor, 0f);
      }
    }

    /// <summary>
    /// Scales the image's original alpha, so an image at 0.5 fades between 0 and 0.5.
    /// </summary>
    private static void SetAlpha(Image target, Color color, float alpha)
    {
      color.a *= alpha;
      target.color = color;
    }
  }
}
