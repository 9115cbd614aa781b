// Stand-in for Unity's rendering components (Camera, Renderer, SpriteRenderer, MeshRenderer, MeshFilter, Mesh, ParticleSystem, Animator, Canvas): no device, members hold their values.
using System.Collections.Generic;

namespace UnityEngine
{
	// an orthographic camera looking at the xy plane: screen and viewport points map onto its view box
	public class Camera : Behaviour
	{
		public float depth;
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera))) {
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera") {
						return c;
					}
				}
				return null;
			}
		}

		public static Camera current
		{
			// Gives main here at any time; in Unity current is the camera now rendering, and null
			// outside rendering.
			get { return main; }
		}

		float Aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		/// <summary>
		/// The point's z passes through unchanged and the camera counts as unrotated and
		/// orthographic; in Unity z is the distance from the camera.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - 0.5f) * 2f * orthographicSize * Aspect, c.y + (p.y - 0.5f) * 2f * orthographicSize, p.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2f * orthographicSize * Aspect) + 0.5f, (p.y - c.y) / (2f * orthographicSize) + 0.5f, p.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 p)
		{
			return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(p));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(p));
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		public int sortingOrder;
		Material m_Material;

		public Material material
		{
			get
			{
				if ((object)m_Material == null) {
					m_Material = new Material((Shader)null);
				}
				return m_Material;
			}
			set { m_Material = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];

		/// <summary>
		/// Does nothing here; Unity recomputes the mesh's bounding volume from its vertices.
		/// </summary>
		public void RecalculateBounds()
		{
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh mesh
		{
			get
			{
				if ((object)m_Mesh == null) {
					m_Mesh = new Mesh();
				}
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}

	public class ParticleSystem : Component
	{
		public float playbackSpeed = 1f;
		public float startSize = 1f;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		/// <summary>
		/// Does nothing here; Unity removes all particles the system has alive.
		/// </summary>
		public void Clear()
		{
		}
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public bool overrideSorting;
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}

	// Stand-in for Unity's AnimationCurve and Keyframe: keys joined by straight lines.
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	[System.Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public AnimationCurve()
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public int AddKey(float time, float value)
		{
			List<Keyframe> list = new List<Keyframe>(keys);
			int i = 0;
			while (i < list.Count && list[i].time < time) {
				i++;
			}
			list.Insert(i, new Keyframe(time, value));
			keys = list.ToArray();
			return i;
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0) {
				return 0f;
			}
			if (time <= keys[0].time) {
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++) {
				if (time <= keys[i].time) {
					Keyframe a = keys[i - 1];
					Keyframe b = keys[i];
					float span = b.time - a.time;
					return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	// Stand-in for Unity's Gradient: no one here sets colour keys, and a gradient without keys is white.
	[System.Serializable]
	public class Gradient
	{
		public Color Evaluate(float time)
		{
			return Color.white;
		}
	}
}
