/*
 * Sets the alpha of a uGUI Text colour from each curve value and keeps its RGB channels. The Text
 * is looked up on the first play and cached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.Tween.Animation.Impl {
	public class UITextAlphaCurveTween : AbstractCurveTween {
	
		private Text text;
		
		protected override void InitPlay () {
			if (this.text == null) {
				this.text = this.target.GetComponent<Text> ();
			}
		}
		
		protected override void ApplyAnimation (float curveValue) {
			Color newColor = this.text.color;
			newColor.a = curveValue;
			this.text.color = newColor;
		}
	}
}
