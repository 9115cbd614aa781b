// Stand-in for Unity's UI graphics (Graphic, Image, Text, Shadow, TextAnchor): no drawing, members hold their values.
using System;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		Material m_Material;

		// a graphic without its own material draws with a default one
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

		// the alpha CrossFadeAlpha last asked for (it is reached at once here)
		internal float fadeAlpha = 1f;

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			fadeAlpha = alpha;
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public bool preserveAspect;
		public float fillAmount = 1f;

		Sprite m_OverrideSprite;

		public Sprite overrideSprite
		{
			get { return (object)m_OverrideSprite != null ? m_OverrideSprite : sprite; }
			set { m_OverrideSprite = value; }
		}
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;

		// one em per character
		public float preferredWidth
		{
			get { return text == null ? 0f : text.Length * fontSize; }
		}
	}

	public class Shadow : MonoBehaviour
	{
		public Vector2 effectDistance = new Vector2(1f, -1f);
	}
}
