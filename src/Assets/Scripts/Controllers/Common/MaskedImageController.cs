/*
 * Wraps an Image inside a mask so that its width matches the mask while its height follows the
 * sprite's aspect ratio. A temporary override sprite can replace the base sprite. Fitting always
 * measures whichever sprite is currently displayed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common
{
  public class MaskedImageController : Selririx.Framework.SelririxMonoBehaviour
  {
    public RectTransform maskRectTransform;
    public Image image;
    public Color defaultColor = Color.white;

    public Vector2 MaskSize
    {
      get { return maskRectTransform.sizeDelta; }
      set { maskRectTransform.sizeDelta = value; }
    }

    public Vector2 ImageSize
    {
      get { return image.rectTransform.sizeDelta; }
      set { image.rectTransform.sizeDelta = value; }
    }

    public Sprite ImageSprite
    {
      get { return image.sprite; }
      set { image.sprite = value; }
    }

    public bool IsPreservedAspect
    {
      get { return image.preserveAspect; }
      set { image.preserveAspect = value; }
    }

    public void Initialize(Vector2 maskSize, Sprite imageSprite)
    {
      // The mask size is set first because the fit reads MaskSize.x.
      this.MaskSize = maskSize;
      this.ImageSprite = imageSprite;

      this.FitCurrentImageWidthForMask();
    }

    /// 横幅を揃える
    public void FitCurrentImageWidthForMask()
    {
      // Uses the override sprite if one is set. Height scales with width, so a 200 by 100 sprite
      // in a 400-wide mask becomes 400 by 200.
      var rect = this.GetCurrentImageSprite().rect;
      var maskW = MaskSize.x;
      var h = rect.height * maskW / rect.width;
      this.ImageSize = new Vector2(maskW, h);
      this.IsPreservedAspect = true;
    }

    public void OverrideImageSprite(Sprite sprite)
    {
      image.overrideSprite = sprite;
    }

    /// <summary>
    /// Clearing the override shows the base sprite again; the image size is not refitted.
    /// </summary>
    public void RevertImageSprite()
    {
      image.overrideSprite = null;
    }

    public Sprite GetCurrentImageSprite()
    {
      return (image.overrideSprite != null) ? image.overrideSprite : image.sprite;
    }

    public void Show()
    {
      image.enabled = true;
    }

    public void Hide()
    {
      image.enabled = false;
    }

    public void SetColor(Color color)
    {
      image.color = color;
    }

    public void ResetColor()
    {
      image.color = defaultColor;
    }
  }
}
