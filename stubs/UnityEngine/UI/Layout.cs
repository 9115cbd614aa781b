// Stand-in for Unity's UI layout and canvas parts (CanvasScaler, GridLayoutGroup, LayoutElement, GraphicRaycaster): no layout pass, members hold their values.
namespace UnityEngine.UI
{
	public class CanvasScaler : MonoBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize,
			ScaleWithScreenSize,
			ConstantPhysicalSize
		}

		public ScaleMode uiScaleMode;
		public Vector2 referenceResolution = new Vector2(800f, 600f);
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public RectOffset padding = new RectOffset();
		public Vector2 cellSize = new Vector2(100f, 100f);
	}

	public class LayoutElement : MonoBehaviour
	{
		public float minWidth = -1f;
		public float minHeight = -1f;
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : MonoBehaviour
	{
		/// <summary>
		/// This is always int.MinValue here. Unity returns sortingOrder for screen-space overlay
		/// canvases.
		/// </summary>
		public virtual int sortOrderPriority
		{
			get { return int.MinValue; }
		}
	}
}
