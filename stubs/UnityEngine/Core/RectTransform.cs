// Stand-in for Unity's RectTransform: anchors, pivot, size and anchored position that hold their values; rect from them.
using System;

namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect
		{
			get
			{
				Vector2 size = sizeDelta;
				RectTransform parentRect = parent as RectTransform;
				if ((object)parentRect != null) {
					Vector2 parentSize = parentRect.rect.size;
					size = new Vector2(size.x + parentSize.x * (anchorMax.x - anchorMin.x), size.y + parentSize.y * (anchorMax.y - anchorMin.y));
				} else if ((object)gameObject.GetComponent(typeof(Canvas), false) != null) {
					size = new Vector2(Screen.width, Screen.height);
				} else if (anchorMax != anchorMin) {
					size = new Vector2(size.x + Screen.width * (anchorMax.x - anchorMin.x), size.y + Screen.height * (anchorMax.y - anchorMin.y));
				}
				return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
			}
		}
	}

	// Stand-in for Unity's RectTransformUtility: hit test of a screen point against a rectangle (camera-free).
	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3 local = rect.InverseTransformPoint(screenPoint);
			return rect.rect.Contains(local);
		}
	}
}
