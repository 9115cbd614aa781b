/*
 * Drives a slider from a clamped reactive value and runs the loop label's animation while the
 * value keeps changing. The animation stops once the value has been still for 100 milliseconds.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterActiveGaugeController : SelririxMonoBehaviour
	{
		public Slider activeGauge;
		public LoopLabel gaugeAnimation;

		private FloatReactiveProperty activeGaugeValue = new FloatReactiveProperty(0.0f);

		private void Start()
		{
			// Only real changes move the slider and restart the animation.
			activeGaugeValue
				.DistinctUntilChanged()
				.Subscribe(v => {
					gaugeAnimation.isAnimated = true;
					activeGauge.value = v;
				});
			// Throttle fires after 100 ms with no new value.
			activeGaugeValue
				.Throttle(TimeSpan.FromMilliseconds(100))
				.Subscribe(v => gaugeAnimation.isAnimated = false);
		}

		public float ActiveGaugeValue
		{
			get { return activeGaugeValue.Value; }
			// The value is clamped to the range 0 to 1: 1.3 becomes 1 and -0.2 becomes 0.
			set { activeGaugeValue.Value = Mathf.Max(0f, Mathf.Min(value, 1f)); }
		}
	}
}
