/*
 * Scrolls the texture on the attached Image's material. Start sets the offset from defaultU and
 * defaultV, and Update then moves it each frame by the speed times the elapsed time.
 */
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
  /// <summary>
  /// Imageのマテリアルのテクスチャオフセットを毎秒 uSpeed, vSpeed ずつ流す (雲や湯気のスクロール).
  /// </summary>
  [RequireComponent(typeof(Image))]
  public class ImageMaterialOffsetAnimation : SelririxMonoBehaviour
  {
    public float uSpeed;
    public float vSpeed;
    public float defaultU;
    public float defaultV;

    private Image image;
    private float u;
    private float v;

    void Start()
    {
      image = GetComponent<Image>();
      u = defaultU;
      v = defaultV;
      image.material.SetTextureOffset("_MainTex", new Vector2(u, v));
    }

    void Update()
    {
      // The % 1f wraps the offset into the range (-1, 1) and keeps its sign. For example, u = 0.95
      // plus a step of 0.1 gives 1.05, which wraps to 0.05.
      u = (u + uSpeed * Time.deltaTime) % 1f;
      v = (v + vSpeed * Time.deltaTime) % 1f;
      image.material.SetTextureOffset("_MainTex", new Vector2(u, v));
    }
  }
}
