/*
 * On Awake, instantiates the additive 3D effect camera prefab, names it, appends its transform to
 * this scene singleton's transform, and initializes its controller with the main camera. On and
 * Off toggle the instance's active state, and GetCamera returns the controller's camera. Awake
 * must have run before any of these calls, because they use the instance and controller it sets.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Utils.Extensions;
using TransformExtensions = Selririx.Moefan.Utils.Extensions.TransformExtensions;

namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// Cocos2d-x側のエフェクト３DのAdditive(加算合成)モードを描画するカメラ(アプリケーションに一つだけ存在するべきなので
	/// シングルトンパターンにしました)
	/// </summary>
    public class EffectAdditive3DCameraManager : Selririx.Framework.SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager> {
		private GameObject instance;
		private EffectAdditive3DCameraController effectAdditive3DCameraController;

		// Use this for initialization
		void Awake () {
			GameObject go = Resources.Load<GameObject>("Prefabs/Effects/EffectAdditive3DCamera");
			instance = Instantiate(go) as GameObject;
			instance.name = "(singleton/scene) EffectAdditive3DCamera";
			transform.AppendChild(instance.transform, false);
			effectAdditive3DCameraController = instance.GetComponent<EffectAdditive3DCameraController>();
			effectAdditive3DCameraController.Initialize(Camera.main);
		}

		public void On() {	
			instance.SetActive(true);
		}
		
		public void Off() {
			instance.SetActive(false);
		}

		public Camera GetCamera() {
			return effectAdditive3DCameraController.camera;
		}
	}
}
