/*
 * Keeps two fill Images: gauge shows currentValue, and damagedGauge shows a trailing value.
 * SetValue and MoveValue raise the trailing value whenever currentValue passes it. Damage lowers
 * only currentValue, so the lost part stays visible until FollowDamagedGauge pulls the trailing
 * bar down. Every change ends in Render, which maps both values to fill amounts within the
 * min..max range.
 */
using System.Collections;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views
{
    /// <summary>
    /// LPゲージ. gauge が現在値、damagedGauge が減る前の値を表し、被ダメージ後に現在値まで追いかける.
    /// </summary>
    public class MyLifePointBar : SelririxMonoBehaviour
    {
        public Image gauge;
        public Image damagedGauge;
        public float fadeOutSecond = 0.5f;

        public float currentValue { get; private set; }

        private float minValue;
        /// <summary>
        /// Starts at 1, so Rate has a nonzero range before Initialize runs.
        /// </summary>
        private float maxValue = 1f;
        private float damagedValue;

        public void Initialize(long current, float min, long max)
        {
            minValue = min;
            maxValue = max;
            currentValue = current;
            // Both bars start equal, so no trail is shown after initializing.
            damagedValue = current;
            Render();
        }

        public void SetValue(long value)
        {
            // Clamps into [minValue, maxValue]: with a range of 0..100, SetValue(150) stores 100
            // and SetValue(-5) stores 0.
            currentValue = Mathf.Max(minValue, Mathf.Min(value, maxValue));
            // Lowering the value leaves damagedValue where it was, so the lost part stays visible.
            // Raising the value lifts damagedValue along with it.
            if (damagedValue < currentValue)
            {
                damagedValue = currentValue;
            }
            Render();
        }

        /// <summary>
        /// damage 分を second 秒かけて減らす. 減った分は damagedGauge に残る.
        /// </summary>
        public IEnumerator DoDamagedEffect(long damage, float second)
        {
            // This method is not an iterator, so currentValue is read at call time. The returned
            // MoveValue enumerator changes nothing until it is run, for example by StartCoroutine.
            var from = currentValue;
            // Only the lower bound applies: with current 30, min 0 and damage 50, the gauge
            // animates from 30 to 0.
            var to = Mathf.Max(minValue, from - damage);
            return MoveValue(from, to, second);
        }

        /// <summary>
        /// recover 分を second 秒かけて増やす.
        /// </summary>
        public IEnumerator DoRecoveredEffect(int recover, float second)
        {
            var from = currentValue;
            // Capped at maxValue: with current 90, max 100 and recover 30, the gauge goes from 90
            // to 100.
            var to = Mathf.Min(maxValue, from + recover);
            return MoveValue(from, to, second);
        }

        /// <summary>
        /// damagedGauge を second 秒かけて現在値まで減らす.
        /// </summary>
        public IEnumerator FollowDamagedGauge(float second)
        {
            var from = damagedValue;
            var time = 0f;
            while (time < second)
            {
                time += Time.deltaTime;
                // time advances before the lerp and the rate is capped at 1, so the last loop
                // frame already reaches currentValue. currentValue is reread each frame, so the
                // bar follows a gauge that is still moving.
                damagedValue = from + (currentValue - from) * Mathf.Min(time / second, 1f);
                Render();
                yield return null;
            }
            // Snaps to the target. When second <= 0 the loop is skipped and this is the only
            // update.
            damagedValue = currentValue;
            Render();
        }

        /// <summary>
        /// ゲージを fadeOutSecond 秒で消す.
        /// </summary>
        public void FadeOut()
        {
            // CrossFadeAlpha fades the CanvasRenderer alpha using scaled time, not Image.color, so
            // color.a keeps its value.
            gauge.CrossFadeAlpha(0f, fadeOutSecond, false);
            damagedGauge.CrossFadeAlpha(0f, fadeOutSecond, false);
        }

        private IEnumerator MoveValue(float from, float to, float second)
        {
            var time = 0f;
            while (time < second)
            {
                time += Time.deltaTime;
                // Example: with from 80, to 50, second 0.5 and time 0.25, currentValue is 65.
                currentValue = from + (to - from) * Mathf.Min(time / second, 1f);
                if (damagedValue < currentValue)
                {
                    damagedValue = currentValue;
                }
                Render();
                yield return null;
            }
            // Forces the exact target after the loop. With second <= 0 this is the only change.
            currentValue = to;
            if (damagedValue < currentValue)
            {
                damagedValue = currentValue;
            }
            Render();
        }

        private float Rate(float value)
        {
            // Guards the division: a zero or inverted range renders both bars empty.
            if (maxValue <= minValue)
            {
                return 0f;
            }
            // Normalizes to 0..1: with min 0, max 200 and value 50, the rate is 0.25.
            return Mathf.Clamp((value - minValue) / (maxValue - minValue), 0f, 1f);
        }

        private void Render()
        {
            gauge.fillAmount = Rate(currentValue);
            damagedGauge.fillAmount = Rate(damagedValue);
        }
    }
}
