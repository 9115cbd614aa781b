// Stand-in for Unity's Transform: parent, children in sibling order, local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[NonSerialized]
		internal Transform parentTransform;

		[NonSerialized]
		internal List<Transform> children = new List<Transform>();

		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value); }
		}

		internal Transform root
		{
			get
			{
				Transform t = this;
				while ((object)t.parentTransform != null) {
					t = t.parentTransform;
				}
				return t;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return (object)parentTransform == null ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (object)parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			// Multiplies the scales axis by axis and ignores the parents' rotation, so it matches
			// Unity only when the scale is uniform or the rotations are axis-aligned.
			get { return (object)parentTransform == null ? m_LocalScale : Vector3.Scale(parentTransform.lossyScale, m_LocalScale); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0f ? 0f : local.x / s.x, s.y == 0f ? 0f : local.y / s.y, s.z == 0f ? 0f : local.z / s.z);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
		}

		// rotates by euler angles: z about forward, then x about right, then y about up
		public void Rotate(Vector3 eulerAngles)
		{
			Quaternion q = Quaternion.AngleAxis(eulerAngles.y, Vector3.up) * Quaternion.AngleAxis(eulerAngles.x, Vector3.right) * Quaternion.AngleAxis(eulerAngles.z, Vector3.forward);
			m_LocalRotation = m_LocalRotation * q;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if ((object)newParent == (object)parentTransform) {
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool before = gameObject.activeInHierarchy;
			if ((object)parentTransform != null) {
				parentTransform.children.Remove(this);
			}
			parentTransform = newParent;
			if ((object)newParent != null) {
				newParent.children.Add(this);
			}
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = (object)newParent == null ? Vector3.one : newParent.lossyScale;
				m_LocalScale = new Vector3(parentScale.x == 0f ? 0f : worldScale.x / parentScale.x, parentScale.y == 0f ? 0f : worldScale.y / parentScale.y, parentScale.z == 0f ? 0f : worldScale.z / parentScale.z);
			}
			PlayerLoop.ActiveChanged(gameObject, before);
		}

		List<Transform> Siblings()
		{
			if ((object)parentTransform != null) {
				return parentTransform.children;
			}
			List<Transform> roots = new List<Transform>();
			foreach (GameObject go in GameObject.SceneObjects()) {
				if ((object)go.transform.parentTransform == null) {
					roots.Add(go.transform);
				}
			}
			return roots;
		}

		public int GetSiblingIndex()
		{
			return Siblings().IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			// A root object keeps its place in this stub, while Unity reorders it among the
			// scene's root objects.
			if ((object)parentTransform == null) {
				return;
			}
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(Math.Max(0, Math.Min(index, parentTransform.children.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform child in t.children) {
					if (child.gameObject.name == part) {
						next = child;
						break;
					}
				}
				// A placeholder makes up a missing child and returns it, while Unity returns null
				// when no child has that name.
				if ((object)next == null && t.gameObject.isPlaceholder) {
					next = Placeholders.Child(part, t).transform;
				}
				if ((object)next == null) {
					return null;
				}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(children).GetEnumerator();
		}

		// AddComponent<RectTransform> on an object with a plain Transform puts a RectTransform in its place
		internal void BecomeRect()
		{
			RectTransform rect = new RectTransform();
			rect.parentTransform = parentTransform;
			rect.children = children;
			rect.m_LocalPosition = m_LocalPosition;
			rect.m_LocalRotation = m_LocalRotation;
			rect.m_LocalScale = m_LocalScale;
			foreach (Transform child in children) {
				child.parentTransform = rect;
			}
			if ((object)parentTransform != null) {
				parentTransform.children[parentTransform.children.IndexOf(this)] = rect;
			}
			rect.owner = owner;
			owner.components[0] = rect;
		}
	}
}
