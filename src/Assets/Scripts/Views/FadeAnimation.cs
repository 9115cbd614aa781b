/*
 * StartAnimation runs a per-frame coroutine that moves the Image alpha linearly and ends exactly
 * on toAlpha.
 */
using System.Collections;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views
{
    /// <summary>
    /// 画像のアルファを intervalSecond 秒かけて fromAlpha から toAlpha へ変える (バトル開始のフェードイン).
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class FadeAnimation : SelririxMonoBehaviour
    {
        public float intervalSecond = 1f;
        public float fromAlpha = 1f;
        public float toAlpha = 0f;

        public void StartAnimation()
        {
            StartCoroutine(Fade());
        }

        private IEnumerator Fade()
        {
            var image = GetComponent<Image>();
            var time = 0f;
            while (time < intervalSecond)
            {
                // Example: with from 1, to 0, interval 1 and time 0.25, the alpha is 0.75.
                SetAlpha(image, fromAlpha + (toAlpha - fromAlpha) * time / intervalSecond);
                // Yielding before deltaTime is added makes the first frame show fromAlpha exactly.
                yield return null;
                time += Time.deltaTime;
            }
            // The loop exits before time reaches intervalSecond, so this sets the final value.
            // With intervalSecond <= 0 the loop is skipped entirely.
            SetAlpha(image, toAlpha);
        }

        private static void SetAlpha(Image image, float alpha)
        {
            var color = image.color;
            color.a = alpha;
            image.color = color;
        }
    }
}
