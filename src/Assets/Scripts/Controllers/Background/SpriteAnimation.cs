/*
 * Plays a flip-book animation on a UI Image as a coroutine. The constructor only stores the
 * settings, and the caller must start Animation. Animation swaps the material's main texture
 * through the array in order, loops forever, and can pause between loops.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
  /// <summary>
  /// 背景のパラパラアニメーション: テクスチャを一定間隔で順に差し替える.
  /// 一巡ごとに delaySeconds 待つ (その間 isKeepLastTexture でなければ消える).
  /// </summary>
  public class SpriteAnimation
  {
    private Image image;
    private Texture[] textures;
    private float frameSeconds;
    private float delaySeconds;
    private bool isKeepLastTexture;
    private float startDelaySeconds;

    public SpriteAnimation(Image image, Texture[] textures, float frameSeconds, float delaySeconds = 0f, bool isKeepLastTexture = false, float startDelaySeconds = 0f)
    {
      this.image = image;
      this.textures = textures;
      this.frameSeconds = frameSeconds;
      this.delaySeconds = delaySeconds;
      this.isKeepLastTexture = isKeepLastTexture;
      this.startDelaySeconds = startDelaySeconds;
    }

    public IEnumerator Animation()
    {
      // A new material is created each time Animation runs, so the textures are set on that
      // material and not on whatever material the Image had before.
      var material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
      image.material = material;
      var originColor = image.color;
      if (startDelaySeconds > 0f)
      {
        yield return new WaitForSeconds(startDelaySeconds);
      }

      while (true)
      {
        // The starting color is restored at the top of each loop, which undoes the Color.clear set
        // during the previous pause.
        image.color = originColor;
        foreach (var texture in textures)
        {
          material.mainTexture = texture;
          yield return new WaitForSeconds(frameSeconds);
        }

        // With a delaySeconds of zero or less, the next loop starts at once and the image is never
        // hidden.
        if (delaySeconds > 0f)
        {
          if (!isKeepLastTexture)
          {
            image.color = Color.clear;
          }
          yield return new WaitForSeconds(delaySeconds);
        }
      }
    }
  }
}
