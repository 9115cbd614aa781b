// Stand-in for Unity's Object: names, ids, null-when-destroyed equality, Instantiate, Destroy and the finders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceId;

		[NonSerialized]
		internal int instanceId = ++lastInstanceId;

		[NonSerialized]
		internal bool destroyed;

		[NonSerialized]
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		// a copy of an asset (a material, a controller...): a new object with the same values
		internal Object CopyAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = ++lastInstanceId;
			return copy;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// the same object: a destroyed one equals null only through ==, so lists and dictionaries still find it
		public override bool Equals(object other)
		{
			// Unity's Equals also counts a destroyed object as equal to null, but this stub
			// compares references only.
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		static bool IsAlive(Object o)
		{
			return (object)o != null && !o.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xAlive = IsAlive(x);
			bool yAlive = IsAlive(y);
			if (!xAlive || !yAlive) {
				return xAlive == yAlive;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			// Destroying an object that is already destroyed or null returns quietly in this stub,
			// with nothing logged.
			if (!IsAlive(obj)) {
				return;
			}
			PlayerLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj)) {
				return;
			}
			PlayerLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) {
				go = ((Component)target).gameObject;
			}
			if ((object)go != null) {
				go.transform.root.gameObject.keptOnLoad = true;
			}
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in FindObjectsOfType(typeof(T))) {
				found.Add((T)o);
			}
			return found.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.SceneObjects()) {
				if (!go.activeInHierarchy) {
					continue;
				}
				if (type.IsAssignableFrom(typeof(GameObject))) {
					found.Add(go);
				}
				foreach (Component c in go.components) {
					if (type.IsInstanceOfType(c)) {
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}
	}
}
