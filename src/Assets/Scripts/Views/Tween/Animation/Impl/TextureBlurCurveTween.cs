/*
 * Blurs the target's texture by writing each curve value into the blurSpread of a TextureBlur
 * component, which is added to the target if it has none.
 */
using UnityEngine;
using Selririx.Moefan.Views.ImageEffects;

namespace Selririx.Moefan.Views.Tween.Animation.Impl {
	public class TextureBlurCurveTween : AbstractCurveTween {
		
		private Texture defaultTexture;
		private TextureBlur textureBlur;
		
		public int iterations = 3;
		public int frameSkip = 1;

		protected override void InitPlay () {
			// The main texture read here also serves as the first-play flag, so later plays reuse
			// the texture and component captured on the first play.
			if (this.defaultTexture == null) {
				this.defaultTexture = this.target.GetComponent<Renderer> ().material.mainTexture;
				this.textureBlur = this.target.GetComponent<TextureBlur> ();
				if (this.textureBlur == null) {
					this.textureBlur = this.target.AddComponent<TextureBlur> ();
				}
			}
			// These settings are pushed again on every play, so changes to iterations or frameSkip
			// take effect on the next play.
			this.textureBlur.iterations = iterations;
			this.textureBlur.frameSkip = frameSkip;
			this.textureBlur.SetTexture (defaultTexture);
		}
		
		protected override void ApplyAnimation (float curveValue) {
			this.textureBlur.blurSpread = curveValue;
		}

	}
}
