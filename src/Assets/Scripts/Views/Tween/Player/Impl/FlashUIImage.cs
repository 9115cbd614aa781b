/*
 * Runs a per-frame coroutine that fades the attached Image's alpha down and back up. StopAnimation
 * ends it and restores full opacity.
 */
using System.Collections;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.Tween.Player.Impl {
	/// <summary>
	/// UIの画像を点滅させる（intervalSecond 秒で消えて、同じ秒数で戻る）
	/// </summary>
	public class FlashUIImage : SelririxMonoBehaviour {

		public float intervalSecond = 1f;

		private Image image;
		private Coroutine flashCoroutine;

		public void StartAnimation() {
			// The Image is fetched only here, which is why StopAnimation checks it for null before
			// setting the alpha.
			this.image = this.GetComponent<Image> ();
			// Stopping first keeps at most one flash coroutine running when StartAnimation is
			// called again.
			StopAnimation ();
			this.flashCoroutine = StartCoroutine (Flash ());
		}

		public void StopAnimation() {
			if (this.flashCoroutine != null) {
				StopCoroutine (this.flashCoroutine);
				this.flashCoroutine = null;
			}
			if (this.image != null) {
				SetAlpha (1f);
			}
		}

		private IEnumerator Flash() {
			float time = 0f;
			// Runs until StopAnimation, or until the GameObject is deactivated or destroyed.
			while (true) {
				time += Time.deltaTime;
				// 0 → 1 → 0 を intervalSecond * 2 秒で繰り返す
				float phase = (time / this.intervalSecond) % 2f;
				// Example: with intervalSecond 1 and time 1.25, phase 1.25 folds to 0.75, giving
				// alpha 0.25.
				if (phase > 1f) {
					phase = 2f - phase;
				}
				SetAlpha (1f - phase);
				yield return null;
			}
		}

		private void SetAlpha(float alpha) {
			var color = this.image.color;
			color.a = alpha;
			this.image.color = color;
		}
	}
}
