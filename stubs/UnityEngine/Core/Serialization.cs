// Stand-in for Unity's serialization rules, Instantiate's deep copy and the blank placeholders that take the place of missing assets and scene content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Serialization
	{
		// fields Unity would save for this type: public or [SerializeField], not static, readonly or [NonSerialized];
		// the engine's own types keep every field not marked [NonSerialized]
		internal static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) {
						continue;
					}
					if (engine || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))) {
						fields.Add(f);
					}
				}
			}
			return fields;
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) {
				return true;
			}
			// Unity does not serialize nested containers such as an array or list of arrays or
			// lists, but this stub accepts them because it checks each element type the same way.
			if (t.IsArray) {
				return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			}
			if (t.IsGenericType) {
				return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			}
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) {
				return false;
			}
			return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == typeof(Object).Assembly);
		}

		internal static Type ElementType(Type t)
		{
			if (t.IsArray) {
				return t.GetElementType();
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				return t.GetGenericArguments()[0];
			}
			return null;
		}

		// a copy of a field value: references into the copied tree point at the copies, lists and [Serializable] classes are copied
		internal static object Copy(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsValueType) {
				return value;
			}
			Object o = value as Object;
			if ((object)o != null) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (depth > 8) {
				return value;
			}
			Type type = value.GetType();
			Array array = value as Array;
			if (array != null) {
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) {
					copy.Add(Copy(item, map, depth + 1));
				}
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate)) {
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				foreach (FieldInfo f in Fields(type)) {
					f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
				}
				return copy;
			}
			return value;
		}
	}

	static class Cloner
	{
		internal static Object Clone(Object original)
		{
			return Clone(original, null, null);
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if ((object)source == null && original is Component) {
				source = ((Component)original).gameObject;
			}
			if ((object)source == null) {
				if (original is Material) {
					return new Material((Material)original);
				}
				return original.CopyAsset();
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(source, map, null, source.placeholderDepth);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map)) {
				Component from = pair.Key as Component;
				if ((object)from == null) {
					continue;
				}
				foreach (FieldInfo f in Serialization.Fields(from.GetType())) {
					f.SetValue(pair.Value, Serialization.Copy(f.GetValue(from), map, 0));
				}
			}
			if (position.HasValue) {
				root.transform.position = position.Value;
				root.transform.rotation = rotation.Value;
			}
			PlayerLoop.ActiveChanged(root, false);
			return map[original];
		}

		// the copy is a prefab instance of its own: placeholders in it link within it and fill from depth 0
		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, GameObject root, int rootDepth)
		{
			GameObject copy = new GameObject(source.name, false, source.transform is RectTransform);
			copy.prefabRoot = (object)root == null ? copy : root;
			copy.placeholderDepth = Math.Max(0, source.placeholderDepth - rootDepth);
			copy.SetActiveQuietly(source.activeSelf);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.isPlaceholder = source.isPlaceholder;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components) {
				if (c is Transform) {
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AttachComponent(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children) {
				GameObject childCopy = CopyTree(child.gameObject, map, copy.prefabRoot, rootDepth);
				childCopy.transform.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}
	}

	static class Placeholders
	{
		// placeholder children made to fill fields are one level deeper than their parent; the deepest are left unfilled
		const int MaxDepth = 6;

		internal static GameObject NewObject(string name, bool asset)
		{
			GameObject go = new GameObject(name, asset, true);
			go.isPlaceholder = true;
			go.prefabRoot = asset ? go : null;
			return go;
		}

		// a blank asset of that type, or null where there is none
		internal static Object Blank(Type type, string name)
		{
			Object blank = null;
			if (type == typeof(Sprite)) {
				blank = Sprite.Create(new Texture2D(100, 100));
			} else if (type == typeof(Texture) || type == typeof(Texture2D)) {
				blank = new Texture2D(100, 100);
			} else if (type == typeof(AudioClip)) {
				blank = new AudioClip();
			} else if (type == typeof(Material)) {
				blank = new Material((Shader)null);
			} else if (type == typeof(Font)) {
				blank = new Font();
			}
			if ((object)blank != null) {
				blank.name = name;
			}
			return blank;
		}

		static readonly Queue<Component> pending = new Queue<Component>();
		static readonly List<Component> added = new List<Component>();
		static bool filling;

		// a component added to a placeholder: filled (see FillAll), then Awake and OnEnable if its object is active
		internal static void Added(Component c)
		{
			added.Add(c);
			FillAll(c);
		}

		// fills the components' fields and then those of the parts made for them, level by level (an outer object's
		// fields are made first, so that deeper fields of the same type link to those), hands each placeholder
		// component to the host, then wakes the added ones, the deepest first
		internal static void FillAll(params Component[] components)
		{
			foreach (Component c in components) {
				pending.Enqueue(c);
			}
			if (filling) {
				return;
			}
			filling = true;
			List<Component> wake;
			try {
				while (pending.Count > 0) {
					Component c = pending.Dequeue();
					Fill(c);
					if (c.gameObject.isPlaceholder && EngineHost.PlaceholderBuilder != null) {
						EngineHost.PlaceholderBuilder(c);
					}
				}
			} finally {
				pending.Clear();
				wake = new List<Component>(added);
				added.Clear();
				filling = false;
			}
			for (int i = wake.Count - 1; i >= 0; i--) {
				PlayerLoop.Added(wake[i]);
			}
		}

		// fills the serialized fields still null, as the scene or prefab file would have held them
		static void Fill(Component c)
		{
			if (c.gameObject.placeholderDepth >= MaxDepth) {
				return;
			}
			foreach (FieldInfo f in Serialization.Fields(c.GetType())) {
				if (f.DeclaringType.Assembly == typeof(Object).Assembly && !f.IsPublic) {
					continue;
				}
				if (f.GetValue(c) != null && (!(f.GetValue(c) is Object) || (Object)f.GetValue(c))) {
					continue;
				}
				Type element = Serialization.ElementType(f.FieldType);
				if (element == null) {
					object value = Make(f.FieldType, f.Name, c, true);
					if (value != null) {
						f.SetValue(c, value);
					}
					continue;
				}
				// a saved array or list is never null: empty unless it holds assets or parts
				int count = Fillable(element) ? 3 : 0;
				IList items = f.FieldType.IsArray ? (IList)Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(f.FieldType);
				for (int i = 0; i < count; i++) {
					object item = Make(element, f.Name + i, c, false);
					if (f.FieldType.IsArray) {
						items[i] = item;
					} else {
						items.Add(item);
					}
				}
				f.SetValue(c, items);
			}
		}

		static bool Fillable(Type t)
		{
			return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) || t == typeof(Sprite) || t == typeof(Texture) || t == typeof(Texture2D) || t == typeof(AudioClip) || t == typeof(Material) || t == typeof(Font);
		}

		static object Make(Type type, string name, Component owner, bool sceneInstance)
		{
			if (type == typeof(GameObject)) {
				// a prefab (the fields this code instantiates are named so) is an asset, never a part the owner may destroy
				return name.EndsWith("prefab", StringComparison.OrdinalIgnoreCase) ? NewObject(name, true) : Child(name, owner);
			}
			if (typeof(Component).IsAssignableFrom(type)) {
				// the game's own components (controllers, managers) and cameras are looked up in the scene's own build, or, for a
				// prefab (which cannot hold scene objects), in its own tree; engine parts such as a Text or a
				// RectTransform belong to the object that holds the field
				if (sceneInstance && (type.Assembly != typeof(Object).Assembly || type == typeof(Camera))) {
					if ((object)owner.gameObject.prefabRoot != null) {
						foreach (Component found in owner.gameObject.prefabRoot.GetComponentsInChildren<Component>(true)) {
							if (type.IsInstanceOfType(found) && Shared(found, owner)) {
								return found;
							}
						}
					} else {
						// a scene file links only its own objects: not those kept from an earlier scene, nor prefab copies
						foreach (GameObject go in GameObject.SceneObjects()) {
							Component found = go.GetComponent(type, false);
							if ((object)found != null && (object)go.prefabRoot == null && !go.transform.root.gameObject.keptOnLoad && Shared(found, owner)) {
								return found;
							}
						}
					}
				}
				if (type.IsAbstract) {
					return null;
				}
				return Child(name, owner).AddComponent(type);
			}
			if (typeof(Object).IsAssignableFrom(type)) {
				return Blank(type, name);
			}
			// a saved [Serializable] class is never null: a new one with its initial values
			if (type.IsClass && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) {
				return Activator.CreateInstance(type, true);
			}
			return null;
		}

		// an instance the owner may share: not one it already holds in another field (two fields are two parts), and
		// not a part of another object like the owner (each cell, each monster's panel has its own parts)
		static bool Shared(Component found, Component owner)
		{
			foreach (FieldInfo f in Serialization.Fields(owner.GetType())) {
				object value = f.GetValue(owner);
				if (value == (object)found || (value is IList && ((IList)value).Contains(found))) {
					return false;
				}
			}
			for (Transform t = found.transform; (object)t != null; t = t.parent) {
				Component like = t.gameObject.GetComponent(owner.GetType(), false);
				if ((object)like != null && like != owner) {
					return false;
				}
			}
			return true;
		}

		internal static GameObject Child(string name, Component owner)
		{
			GameObject go = NewObject(name, owner.gameObject.isAsset);
			go.prefabRoot = owner.gameObject.prefabRoot;
			go.placeholderDepth = owner.gameObject.placeholderDepth + 1;
			go.transform.parentTransform = owner.transform;
			owner.transform.children.Add(go.transform);
			return go;
		}
	}
}
