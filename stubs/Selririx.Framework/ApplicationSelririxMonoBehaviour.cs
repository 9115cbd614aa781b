// Replacement for the maker's framework (Selririx.Framework.ApplicationSelririxMonoBehaviour<T>): one instance of T for the whole run, kept across scenes.
using UnityEngine;

namespace Selririx.Framework
{
	public class ApplicationSelririxMonoBehaviour<T> : SelririxMonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		/// <summary>
		/// 起動中ただ一つのインスタンス。無ければシーンから探し、それも無ければ作る
		/// </summary>
		public static T Instance
		{
			get { return CreateInstance(); }
		}

		/// <summary>
		/// 最後に使われたインスタンス (作らない。破棄されていれば null と等しい)
		/// </summary>
		public static T LastInstance
		{
			get { return instance; }
		}

		/// <summary>
		/// インスタンスが無ければ作る
		/// </summary>
		public static T CreateInstance()
		{
			if (instance == null) {
				instance = FindObjectOfType<T>();
				if (instance != null) {
					if (instance.transform.parent == null) {
						DontDestroyOnLoad(instance.gameObject);
					}
				} else {
					GameObject owner = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(owner);
					// Awake の中から Instance を呼んでも同じものが返るよう、登録してから有効にする
					owner.SetActive(false);
					instance = owner.AddComponent<T>();
					owner.SetActive(true);
				}
			}
			return instance;
		}
	}
}
