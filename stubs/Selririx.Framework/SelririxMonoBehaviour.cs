// Replacement for the maker's framework base class (Selririx.Framework.SelririxMonoBehaviour): MonoBehaviour plus the helpers its subclasses call.
using System;
using UnityEngine;

namespace Selririx.Framework
{
	public class SelririxMonoBehaviour : MonoBehaviour
	{
		/// <summary>
		/// UI の場合の RectTransform (無ければ null)
		/// </summary>
		public RectTransform rectTransform
		{
			get { return GetComponent<RectTransform>(); }
		}

		/// <summary>
		/// prefab を複製して自分の子にする (ローカルの位置・回転・拡大率は prefab のまま)
		/// </summary>
		public GameObject InstantiateAsChild(GameObject prefab)
		{
			GameObject instance = (GameObject)Instantiate(prefab);
			instance.transform.SetParent(transform, false);
			return instance;
		}

		/// <summary>
		/// prefab を position, rotation で複製して自分の子にする
		/// </summary>
		public GameObject InstantiateAsChild(GameObject prefab, Vector3 position, Quaternion rotation, bool worldPositionStays = true)
		{
			GameObject instance = (GameObject)Instantiate(prefab, position, rotation);
			instance.transform.SetParent(transform, worldPositionStays);
			return instance;
		}

		public T GetComponentOrAddComponent<T>() where T : Component
		{
			return GetComponentOrAddComponent<T>(gameObject);
		}

		public T GetComponentOrAddComponent<T>(GameObject target) where T : Component
		{
			T component = target.GetComponent<T>();
			if (component == null) {
				component = target.AddComponent<T>();
			}
			return component;
		}

		/// <summary>
		/// RectTransform のワールド座標系での大きさ
		/// </summary>
		public Vector2 GetWorldSize()
		{
			RectTransform rt = rectTransform;
			if (rt == null) {
				return Vector2.zero;
			}
			Vector3 scale = rt.lossyScale;
			return new Vector2(rt.rect.width * scale.x, rt.rect.height * scale.y);
		}

		/// <summary>
		/// 直下の子のうち filter に合うものに、合うものの中での番号を付けて action を呼ぶ
		/// </summary>
		public void ForAllChildsWithIndex(Func<GameObject, bool> filter, Action<int, GameObject> action)
		{
			Transform[] children = new Transform[transform.childCount];
			for (int i = 0; i < children.Length; i++) {
				children[i] = transform.GetChild(i);
			}
			int index = 0;
			foreach (Transform child in children) {
				if (filter(child.gameObject)) {
					action(index, child.gameObject);
					index++;
				}
			}
		}

		/// <summary>
		/// 自分と子孫の T 全てに action を呼ぶ
		/// </summary>
		public void ForAllChildComponents<T>(Action<T> action) where T : Component
		{
			ForAllChildComponents<T>(gameObject, action);
		}

		/// <summary>
		/// root と子孫の T 全てに action を呼ぶ
		/// </summary>
		public void ForAllChildComponents<T>(GameObject root, Action<T> action) where T : Component
		{
			foreach (T component in root.GetComponentsInChildren<T>(true)) {
				action(component);
			}
		}
	}
}
