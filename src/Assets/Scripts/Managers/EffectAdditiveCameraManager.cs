/*
 * On Awake, instantiates the additive effect camera prefab at the origin with no rotation and
 * appends its transform to this scene singleton. On and Off show or hide it by toggling the
 * instance's active state, so Awake must have run first.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using TransformExtensions = Selririx.Moefan.Utils.Extensions.TransformExtensions;

namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// シーンに一つだけ配置するEffectAdditiveCameraのインスタンスを管理するクラス
	/// </summary>
    public class EffectAdditiveCameraManager : Selririx.Framework.SceneSelririxMonoBehaviour<EffectAdditiveCameraManager> {
		private GameObject instance;
		// Use this for initialization
		void Awake () {
			GameObject go = Resources.Load<GameObject>("Prefabs/Effects/EffectAdditiveCamera");
			instance = Instantiate(go, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			instance.name = "(singleton/scene) EffectAdditiveCamera";
			transform.AppendChild(instance.transform, false);
		}
		
		void Start () {
		}

		void Update () {

		}

		public void On() {	
			instance.SetActive(true);
		}
		
		public void Off() {
			instance.SetActive(false);
		}
	}
}
