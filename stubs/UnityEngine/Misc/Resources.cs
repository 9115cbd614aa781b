// Stand-in for Unity's Resources: reads EngineHost.ResourcesRoot/path.* (text and bytes as TextAsset, .png as Texture2D/Sprite); a missing path gives a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type type)
		{
			// one placeholder prefab per path, whatever component is asked of it
			bool prefab = type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type);
			string key = (prefab ? "prefab" : type.FullName) + ":" + path;
			Object asset;
			if (!loaded.TryGetValue(key, out asset) || !asset) {
				asset = Read(path, type);
				if ((object)asset == null) {
					// A missing asset gets a placeholder in this stub, whereas Unity's
					// Resources.Load returns null for a path it cannot find.
					asset = Placeholder(path, type, prefab);
				}
				loaded[key] = asset;
			}
			if (typeof(Component).IsAssignableFrom(type) && asset is GameObject) {
				return ((GameObject)asset).GetComponent(type);
			}
			return asset;
		}

		static Object Read(string path, Type type)
		{
			string file = null;
			string dir = Path.GetDirectoryName(Path.Combine(EngineHost.ResourcesRoot, path));
			if (Directory.Exists(dir)) {
				foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) {
					if (!f.EndsWith(".meta")) {
						file = f;
						break;
					}
				}
			}
			if (file == null) {
				return null;
			}
			string name = Path.GetFileNameWithoutExtension(file);
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (ext == ".png" || ext == ".jpg") {
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(File.ReadAllBytes(file));
				texture.name = name;
				if (type == typeof(Sprite)) {
					return Sprite.Create(texture);
				}
				return type.IsAssignableFrom(typeof(Texture2D)) ? texture : null;
			}
			if (!type.IsAssignableFrom(typeof(TextAsset))) {
				return null;
			}
			TextAsset text = new TextAsset();
			text.data = File.ReadAllBytes(file);
			text.name = name;
			return text;
		}

		static Object Placeholder(string path, Type type, bool prefab)
		{
			string name = Path.GetFileName(path);
			if (!prefab) {
				return Placeholders.Blank(type, name);
			}
			GameObject go = Placeholders.NewObject(name, true);
			if (EngineHost.PrefabBuilder != null) {
				EngineHost.PrefabBuilder(path, go);
			}
			return go;
		}

		/// <summary>
		/// The operation is finished when returned here, unlike Unity, where unloading runs over
		/// later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.progress = 1f;
			op.isDone = true;
			return op;
		}

		internal static void Reset()
		{
			loaded.Clear();
		}
	}
}
