// Replacement for the maker's framework (Selririx.Framework.SceneSelririxMonoBehaviour<T>): one instance of T per scene, found in the scene or created.
using UnityEngine;

namespace Selririx.Framework
{
	public class SceneSelririxMonoBehaviour<T> : SelririxMonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		/// <summary>
		/// 現在のシーンのインスタンス。シーンに無ければ作る (シーンの切り替えで破棄される)
		/// </summary>
		public static T Instance
		{
			get
			{
				if (instance == null) {
					instance = FindObjectOfType<T>();
					if (instance == null) {
						GameObject owner = new GameObject(typeof(T).Name);
						owner.SetActive(false);
						instance = owner.AddComponent<T>();
						owner.SetActive(true);
					}
				}
				return instance;
			}
		}
	}
}
