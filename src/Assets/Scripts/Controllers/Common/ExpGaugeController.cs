/*
 * Animates an experience bar from a starting level and rate to an ending one, with rates kept as
 * whole hundredths of a level. Initialize resets the slider and computes the total hundredths to
 * gain. Progress runs a coroutine that adds them frame by frame, raising the level at each 100.
 * Pause and Resume hold the coroutine, and Skip jumps to the final state while still firing the
 * callbacks.
 */
using System;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Selririx.Moefan.Controllers.Common
{

	///<summary>
	/// <para>経験値ゲージ</para>
	///</summary>
	public class ExpGaugeController : SelririxMonoBehaviour
	{
		public Slider slider;

        public int CurrentLevel { get; private set; }

        public float CurrentRate {
            get {
                return currentRateLong / 100f;
            }
        }
		private long beforeRateLong;
		private long afterRateLong;
		private int beforeLevel;
		private int afterLevel;
		private bool isAfterLevelMax;
		private long totalRateLong;

		private Coroutine co;
		private Action<int> onLevelUp;
        private Action onFinish;
        private bool isPause;

        private long currentRateLong;

        public void Initialize(float beforeRate, float afterRate, int beforeLevel, int afterLevel, bool isAfterLevelMax)
		{
			// The float rate is truncated to hundredths, so 0.357 becomes 35.
			this.beforeRateLong = (long) (beforeRate * 100);
			this.afterRateLong = (long) (afterRate * 100);
			this.beforeLevel = beforeLevel;
			this.afterLevel = afterLevel;
			this.isAfterLevelMax = isAfterLevelMax;
            this.CurrentLevel = beforeLevel;
			this.currentRateLong = beforeRateLong;

			InitializeSlider ();
            ApplySliderValue();

			int levelDifference = afterLevel - beforeLevel;
			
			if (levelDifference == 0) {
				totalRateLong = afterRateLong - beforeRateLong;
			} else {
				// This adds the rest of the first level, the full levels in between, and the final
				// level's rate: going from level 3 at 80 to level 5 at 20 gives 100 + 20 + 20 =
				// 140.
				totalRateLong = (levelDifference - 1) * 100 + (100 - beforeRateLong) + afterRateLong;
			}
		}

		private void InitializeSlider()
		{
			slider.minValue = 0;
			slider.maxValue = 1;
			slider.value = 0;
		}

		private void ApplySliderValue()
		{
			// At the final level the bar is drawn full when that level is the maximum, whatever
			// the stored rate.
			if (CurrentLevel == afterLevel && isAfterLevelMax) {
				slider.value = 1;
			} else {
				slider.value = CurrentRate;
			}
		}

		public void Progress(float levelUpSeconds, Action<float> onProgress, Action<int> onLevelUp, Action onFinish)
		{
			this.onLevelUp = onLevelUp;
			this.onFinish = onFinish;
            this.isPause = false;
            co = StartCoroutine(DoProgress(levelUpSeconds, onProgress));
		}

		private IEnumerator DoProgress(float levelUpSeconds, Action<float> onProgress)
		{
            onProgress(1);
			float totalAddedRateFloat = 0;
			long totalAddedRateLong = 0;
			while (totalAddedRateLong < totalRateLong) {
                while(isPause) {
                    yield return new WaitForEndOfFrame();
                }

                // One full level, 100 hundredths, takes levelUpSeconds. The float sum is kept so
                // that fractions under one hundredth carry over between frames instead of being
                // lost by truncation.
                float addRateFloat = (Time.deltaTime / levelUpSeconds) * 100;
				totalAddedRateFloat += addRateFloat;
				long previousTotalAddedRateLong = totalAddedRateLong;
				
				totalAddedRateLong = (long) totalAddedRateFloat;
				long addRateLong = totalAddedRateLong - previousTotalAddedRateLong;
				if (totalAddedRateLong > totalRateLong)
				{
					addRateLong = totalRateLong - previousTotalAddedRateLong;
					totalAddedRateLong = totalRateLong;
				}
                currentRateLong += addRateLong;

                // At most one level is gained per frame, and the overflow past 100 is kept as the
                // new level's rate.
                if (currentRateLong >= 100)
				{
					CurrentLevel += 1;
                    onLevelUp(CurrentLevel);
                    currentRateLong -= 100;
				}

				if (totalAddedRateLong >= totalRateLong) {
					onProgress (0);
				} else {
					// onProgress receives the fraction still remaining, which falls from 1 toward
					// 0.
					onProgress (1 - ((float) totalAddedRateLong / (float) totalRateLong));
				}
				
				ApplySliderValue ();

				yield return new WaitForEndOfFrame();

			}

            onFinish();

			co = null;
			onLevelUp = null;
			onFinish = null;
		}

		public void Skip()
		{
			if (co != null) {
				StopCoroutine (co);
				co = null;
				// Reports only the final level, once, rather than each skipped level.
				if (onLevelUp != null && CurrentLevel != afterLevel) {
					onLevelUp (afterLevel);
				}
				onLevelUp = null;

				CurrentLevel = afterLevel;
				currentRateLong = afterRateLong;
				ApplySliderValue ();

				Action finish = onFinish;
				onFinish = null;
				if(finish != null) {
					finish ();
				}
			}
		}

		public void Pause()
		{
			isPause = true;
		}

		public void Resume()
		{
			isPause = false;
		}
	}
}
