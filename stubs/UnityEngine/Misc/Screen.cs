// Stand-in for Unity's Screen, Input, Touch and KeyCode: a 640x1136 screen with no device; input reports no touch, no key, no button.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 640;
		public static int height = 1136;
		public static bool fullScreen;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			Screen.fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			SetResolution(640, 1136, false);
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		public static Vector3 mousePosition
		{
			get { return Vector3.zero; }
		}

		/// <summary>
		/// No touch is ever counted in this stub, unlike Unity, which counts the fingers on the
		/// screen.
		/// </summary>
		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch GetTouch(int index)
		{
			throw new System.ArgumentException("Index out of bounds.");
		}

		public static bool GetMouseButton(int button)
		{
			return false;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return false;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return false;
		}
	}
}
