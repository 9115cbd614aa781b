/*
 * On Start, instantiates the debug window prefab once and parents it under this object. Passing
 * false keeps the prefab's local transform values.
 */
using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Managers {
	public class DebugWindowManager : Selririx.Framework.ApplicationSelririxMonoBehaviour<DebugWindowManager> {
		GameObject _debugWindowObject;

		void Start () {
			var prefabDebugWindow = ResourceManager.Instance.Load<GameObject>("Prefabs/UI/DebugWindow");
			_debugWindowObject = (GameObject)Instantiate(prefabDebugWindow);
			_debugWindowObject.transform.SetParent(gameObject.transform, false);
		}
	}

}
