/*
 * Sets the alpha of a uGUI Image's colour from each curve value and keeps its RGB channels. The
 * Image is looked up on the first play and cached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.Tween.Animation.Impl {
	public class UIImageAlphaCurveTween : AbstractCurveTween {

		private Image image;
		
		protected override void InitPlay () {
			if (this.image == null) {
				this.image = this.target.GetComponent<Image> ();
			}
		}
		
		protected override void ApplyAnimation (float curveValue) {
			Color newColor = this.image.color;
			newColor.a = curveValue;
			this.image.color = newColor;
		}
		
	}
}
