// Stand-in for Unity's asset types (Texture, Texture2D, Sprite, TextAsset, AudioClip, Material, Shader, Font, AssetBundle): blank assets that hold their values.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum TextureFormat
	{
		ARGB4444 = 2,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		public TextureWrapMode wrapMode;
		public FilterMode filterMode = FilterMode.Bilinear;

		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		internal byte[] data;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		// reads the size from a PNG header; the pixels are kept as they came
		public bool LoadImage(byte[] bytes)
		{
			data = bytes;
			// Bytes that are not PNG return false in this stub, while Unity also loads JPG data.
			if (bytes == null || bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G') {
				return false;
			}
			width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
			height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
			return true;
		}

		/// <summary>
		/// Does nothing in this stub, while Unity uploads the pixel changes to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		float pixelsPerUnit;

		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f)); }
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pixelsPerUnit = pixelsPerUnit;
			s.name = texture.name;
			return s;
		}

		internal static Sprite Create(Texture2D texture)
		{
			return Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f, 0);
		}
	}

	public class TextAsset : Object
	{
		internal byte[] data = new byte[0];

		public string text
		{
			get
			{
				// a byte order mark is not part of the text
				bool bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF;
				return System.Text.Encoding.UTF8.GetString(data, bom ? 3 : 0, bom ? data.Length - 3 : data.Length);
			}
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip reports one second, while Unity reports the real duration of the clip.
		/// </summary>
		internal float seconds = 1f;

		public float length
		{
			get { return seconds; }
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Always makes a new shader with this name, while Unity returns null for a shader it
			// cannot find.
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Texture mainTexture;

		/// <summary>
		/// The shader argument is ignored in this stub.
		/// </summary>
		public Material(Shader shader)
		{
		}

		public Material(Material source)
		{
			mainTexture = source.mainTexture;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}

		public Color GetColor(string name)
		{
			Color c;
			return colors.TryGetValue(name, out c) ? c : Color.white;
		}

		public void SetColor(string name, Color color)
		{
			colors[name] = color;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public void SetTextureOffset(string name, Vector2 offset)
		{
			offsets[name] = offset;
		}
	}

	public class Font : Object
	{
	}

	public class RuntimeAnimatorController : Object
	{
	}

	// a bundle file holds one asset; the game keeps fonts under Fonts/ and sounds elsewhere
	public class AssetBundle : Object
	{
		string path;

		public static AssetBundle CreateFromFile(string path)
		{
			if (!File.Exists(path)) {
				return null;
			}
			AssetBundle b = new AssetBundle();
			b.path = path;
			b.name = Path.GetFileNameWithoutExtension(path);
			return b;
		}

		/// <summary>
		/// Never reads the file, while Unity loads the assets stored in the bundle.
		/// </summary>
		public Object[] LoadAllAssets()
		{
			Object asset;
			if (path.Replace('\\', '/').Contains("/Fonts/")) {
				asset = new Font();
			} else {
				asset = new AudioClip();
			}
			asset.name = name;
			return new Object[] { asset };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}
}
