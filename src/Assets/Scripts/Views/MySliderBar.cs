/*
 * Shows a value as the Image fill. Values outside 0..1 are clamped, so 1.5 shows full and -0.2
 * shows empty.
 */
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views
{
    /// <summary>
    /// 0〜1の値をゲージの長さで表すバー (アクティブポイント).
    /// </summary>
    public class MySliderBar : SelririxMonoBehaviour
    {
        public Image gauge;

        public void SetValue(float value)
        {
            gauge.fillAmount = Mathf.Clamp(value, 0f, 1f);
        }
    }
}
