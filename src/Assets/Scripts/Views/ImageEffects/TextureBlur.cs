/*
 * Writes the source texture and blur settings into the Renderer's material once on SetTexture, and
 * again every frameSkip frames from Update. The shader properties are set by name.
 */
using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Views.ImageEffects {
	/// <summary>
	/// Rendererのテクスチャをぼかして表示する. blurSpread (ぼかし幅) を iterations 回、frameSkip フレームごとに掛け直す.
	/// </summary>
	[RequireComponent (typeof(Renderer))]
	public class TextureBlur : SelririxMonoBehaviour {
		
		public int iterations = 3;
		public int frameSkip = 1;
		public float blurSpread;
		
		private Texture sourceTexture;
		private int frameCount;
		
		public void SetTexture (Texture texture) {
			this.sourceTexture = texture;
			this.frameCount = 0;
			Apply ();
		}
		
		private void Update () {
			this.frameCount++;
			// With frameSkip 3, Apply runs on every third frame. A frameSkip of 0 or 1 runs it
			// every frame.
			if (this.frameCount < this.frameSkip) {
				return;
			}
			this.frameCount = 0;
			Apply ();
		}
		
		private void Apply () {
			// Renderer.material returns a per-renderer material instance, so other renderers
			// sharing the original material are unaffected.
			Material material = GetComponent<Renderer> ().material;
			material.mainTexture = this.sourceTexture;
			material.SetFloat ("_BlurSpread", this.blurSpread);
			// iterations is an int but is sent to the shader as a float.
			material.SetFloat ("_Iterations", this.iterations);
		}
	}
}
