/*
 * Scales this object so that it covers a given pixel size on a canvas, using the same world-unit
 * mapping as CanvasRelativePositioner. Update calls Execute every frame. Execute reads the canvas
 * size, or the CanvasScaler reference resolution when the rect is zero, and calls ExecuteCore only
 * when that size, relativePixcel or relativeScale has changed.
 */
using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI {
	public class CanvasRelativeScaler : SelririxMonoBehaviour {

		public Canvas canvas;
		
		public float worldHeightUnit = 10f;
		public float selfDefaultHeightUnit = 1f;

		public Vector2 relativePixcel = new Vector2(100, 100);
		public Vector3 relativeScale = new Vector3(1.0f, 1.0f, 1.0f);

		public Vector3 RelativeScale { 
			get {
				return this.relativeScale;
			}
			set {
				this.relativeScale = value;
			}
		}
		
		private RectTransform canvasRect;

		private Vector2 lastUpdateCanvasSize;
		private Vector2 lastRelativePixcel;
		private Vector3 lastRelativeScale;
		private float? defaultScaleZ;
		
		private void Awake () {
			
		}
		
		private void Start () {
			
		}
		
		private void Update () {
			this.Execute ();
		}
		
		private void OnGUI () {
		}

		public void Execute() {
			if (this.canvas == null) {
				return;
			}

			if (this.canvasRect == null) {
				this.canvasRect = this.canvas.GetComponent<RectTransform> ();
			}

			var resolution = this.canvasRect.rect.size;
			if (resolution == Vector2.zero) {
				var scaler = this.canvas.GetComponent<CanvasScaler> ();

				if (scaler.uiScaleMode != CanvasScaler.ScaleMode.ScaleWithScreenSize) {
					return;
				}
				resolution = scaler.referenceResolution;
			}
			if (this.lastUpdateCanvasSize != resolution ||
			    this.lastRelativePixcel != this.relativePixcel ||
			    this.lastRelativeScale != this.relativeScale) {
				this.ExecuteCore (resolution);
				this.lastUpdateCanvasSize = resolution;
				this.lastRelativePixcel = relativePixcel;
				this.lastRelativeScale = relativeScale;
			}
		}
		
		public void ExecuteCore(Vector2 resolution) {
			// 現在の画面サイズに対する絶対的な割合を計算する
			float absoluteWidthRate = this.relativePixcel.x / resolution.x;
			float absoluteHeightRate = this.relativePixcel.y / resolution.y;
			// World空間X軸とY軸のユニット値の割合を求めてwidthのユニットを取得する
			float aspect = resolution.x / resolution.y;
			float worldWidthUnit = this.worldHeightUnit * aspect;

			// スケールを計算する。

			float width = (worldWidthUnit * absoluteWidthRate / this.selfDefaultHeightUnit) * this.relativeScale.x;
			float height = (worldHeightUnit * absoluteHeightRate / this.selfDefaultHeightUnit) * this.relativeScale.y;
			
			// The z scale found on the first run is remembered, so z is always that base times
			// relativeScale.z and does not compound over later runs.
			if (!this.defaultScaleZ.HasValue) {
				this.defaultScaleZ = this.transform.localScale.z;
			}
			this.transform.localScale = new Vector3 (width, height, this.defaultScaleZ.Value * relativeScale.z);
		}	
	}
}
