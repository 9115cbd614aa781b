/*
 * Sets the alpha of the target's SpriteRenderer colour from each curve value and leaves the red,
 * green and blue channels unchanged.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl {
	public class SpriteAlphaCurveTween : AbstractCurveTween {

		private SpriteRenderer spriteRenderer;
		
		/// <summary>
		/// The renderer is looked up only on the first play. Later plays reuse the cached
		/// reference.
		/// </summary>
		protected override void InitPlay () {
			if (spriteRenderer == null) {
				spriteRenderer = this.target.GetComponent<SpriteRenderer> ();
			}
		}
		
		protected override void ApplyAnimation (float curveValue) {
			Color newColor = spriteRenderer.color;
			newColor.a = curveValue;
			spriteRenderer.color = newColor;
		}
	}
}
