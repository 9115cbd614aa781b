/*
 * Places this object in world units so that it lines up with a pixel position on a canvas. Update
 * calls Execute every frame. Execute finds the canvas size, falling back to the CanvasScaler
 * reference resolution when the rect is zero. It calls ExecuteCore only when that size,
 * relativePosition or the canvas has changed. ExecuteCore maps the pixel offset onto a view
 * worldHeightUnit tall and then shifts it for the chosen pivot.
 */
using UnityEngine;
using Selririx.Framework;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI {
	public class CanvasRelativePositioner : SelririxMonoBehaviour {
		
		public Canvas canvas;

		public float worldHeightUnit = 10f;
		public float selfDefaultHeightUnit = 1f;

		public Vector2 relativePosition = Vector2.zero;
		public Pivot pivot;

		private RectTransform canvasRect;
		
		private Vector2 lastUpdateCanvasSize;
		private Vector2 lastRelativePosition;
		private Canvas lastCanvas;
		
		private void Awake () {
			
		}

		private void Start () {
		
		}
		
		private void Update ()
		{
			this.Execute ();
		}

		private void OnGUI () {
		}

		public void Execute() {
			if (this.canvas == null) {
				return;
			}
			
			// The cached RectTransform is fetched again when the canvas field points to a
			// different object.
			if (this.canvasRect == null || this.canvasRect.gameObject != this.canvas.gameObject) {
				this.canvasRect = this.canvas.GetComponent<RectTransform> ();
			}

			var resolution = this.canvasRect.rect.size;
			// With a zero-sized rect and no ScaleWithScreenSize scaler there is no usable size, so
			// the object is left where it is for this frame.
			if (resolution == Vector2.zero) {
				var scaler = this.canvas.GetComponent<CanvasScaler> ();
				if (scaler.uiScaleMode != CanvasScaler.ScaleMode.ScaleWithScreenSize) {
					return;
				}
				resolution = scaler.referenceResolution;
			}
			if (this.lastUpdateCanvasSize != resolution ||
				this.lastRelativePosition != this.relativePosition ||
			    this.lastCanvas == null ||
			    this.lastCanvas.GetInstanceID () != this.canvas.GetInstanceID ()) {
				this.ExecuteCore (resolution);
				this.lastUpdateCanvasSize = resolution;
				this.lastRelativePosition = relativePosition;
				this.lastCanvas = this.canvas;
			} 
		}

		public void ExecuteCore(Vector2 resolution) {

			// Example: resolution 1920x1080, worldHeightUnit 10, selfDefaultHeightUnit 1,
			// relativePosition (960, 270) and pivot LeftBottom give worldWidthUnit 17.78 and rates
			// 0.5 and 0.25. That makes pos (8.89, 2.5) and a final position of (0, -2.5).
			float aspect = resolution.x / resolution.y;

			// World空間Y軸のユニット値からワールド空間X軸のユニット値を求める

			float worldWidthUnit = this.worldHeightUnit * aspect;

			// 現在の画面サイズに対する相対座標の割合を計算する
			
			float relativePositionXRate = this.relativePosition.x / resolution.x;
			float relativePositionYRate = this.relativePosition.y / resolution.y;

			// スケールを適用して、座標を計算する。

			float pos_x = (worldWidthUnit * relativePositionXRate / this.selfDefaultHeightUnit) ;
			float pos_y = (worldHeightUnit * relativePositionYRate / this.selfDefaultHeightUnit);

			// LeftTop adds half the height, so a negative relativePosition.y is needed to move
			// down from the top edge. The current z is kept for every pivot.
			switch (this.pivot) {
				case (Pivot.LeftTop): {
					this.transform.localPosition = new Vector3(pos_x - worldWidthUnit/2, pos_y + worldHeightUnit/2, this.transform.localPosition.z);
					break;
				}
				case (Pivot.LeftBottom): {
					this.transform.localPosition = new Vector3(pos_x - worldWidthUnit/2, pos_y - worldHeightUnit/2, this.transform.localPosition.z);
					break;
				}
				case (Pivot.Center): {
					this.transform.localPosition = new Vector3(pos_x, pos_y, this.transform.localPosition.z);
					break;
				}
				default : {
					throw new System.InvalidOperationException();	
				}
			}
		}

		public enum Pivot {
			LeftTop,
			LeftBottom,
			Center,
		}
	}
}
