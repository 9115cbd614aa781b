// Stand-in for Unity's GameObject: components, active flag, name, tag, layer; placeholders add missing components on request.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// every live object of the scene (assets such as loaded prefabs are not listed)
		internal static readonly List<GameObject> all = new List<GameObject>();

		[NonSerialized]
		internal readonly List<Component> components = new List<Component>();

		[NonSerialized]
		internal bool isPlaceholder;

		[NonSerialized]
		internal bool isAsset;

		// the root of the prefab (loaded or instantiated) this object is part of, and how deep under it placeholders fill
		[NonSerialized]
		internal GameObject prefabRoot;

		[NonSerialized]
		internal int placeholderDepth;

		[NonSerialized]
		internal bool keptOnLoad;

		[NonSerialized]
		bool active = true;

		public string tag = "Untagged";

		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) {
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool asset, bool rect = false)
		{
			this.name = name;
			this.isAsset = asset;
			if (rect) {
				AttachComponent(new RectTransform());
			} else {
				AttachComponent(new Transform());
			}
			if (!asset) {
				all.Add(this);
			}
		}

		internal static List<GameObject> SceneObjects()
		{
			all.RemoveAll(go => go.destroyed);
			return new List<GameObject>(all);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!active || destroyed || isAsset) {
					return false;
				}
				Transform parent = transform.parent;
				return (object)parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value || destroyed) {
				return;
			}
			bool before = activeInHierarchy;
			active = value;
			PlayerLoop.ActiveChanged(this, before);
		}

		internal void SetActiveQuietly(bool value)
		{
			active = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
				foreach (Type t in new Type[] { require.m_Type0, require.m_Type1 }) {
					if (t != null && GetComponent(t, false) == null) {
						AddComponent(t);
					}
				}
			}
			if (componentType == typeof(RectTransform) || componentType == typeof(Transform)) {
				if (componentType == typeof(RectTransform) && !(transform is RectTransform)) {
					transform.BecomeRect();
				}
				return transform;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			if (isPlaceholder) {
				Placeholders.Added(c);
			} else {
				PlayerLoop.Added(c);
			}
			return c;
		}

		internal void AttachComponent(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			// On a placeholder object, a missing component is added and then returned, while Unity
			// returns null.
			return GetComponent(type, isPlaceholder);
		}

		internal Component GetComponent(Type type, bool addIfMissing)
		{
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) {
					return c;
				}
			}
			if (addIfMissing && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) {
				return AddComponent(type);
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components) {
				if (c is T) {
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			if (found.Length > 0) {
				return found[0];
			}
			// A placeholder with no matching component adds one to itself and returns it, while
			// Unity returns null.
			if (isPlaceholder && (includeInactive || activeInHierarchy || isAsset)) {
				return (T)(object)GetComponent(typeof(T), true);
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.active) {
				return;
			}
			foreach (Component c in go.components) {
				if (c is T) {
					found.Add((T)(object)c);
				}
			}
			foreach (Transform child in go.transform.children) {
				Collect(child.gameObject, includeInactive, found);
			}
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, while Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in SceneObjects()) {
				if (go.activeInHierarchy && go.tag == tag) {
					found.Add(go);
				}
			}
			return found.ToArray();
		}
	}
}
