/*
 * Writes the curve value into the _Blend float of the Image's material, so the material's shader
 * decides what is blended. The Image is cached on the first play.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.Tween.Animation.Impl {
	public class UIImageBlendCurveTween : AbstractCurveTween {
	
		private Image image;
		
		protected override void InitPlay () {
			if (this.image == null) {
				this.image = this.target.GetComponent<Image> ();
			}
		}
		
		protected override void ApplyAnimation (float curveValue) {
			
			this.image.material.SetFloat ("_Blend", curveValue);
		}
	}
}
