/*
 * Turns on both additive effect cameras when the object starts, destroys the object after
 * effectSecond seconds, and turns the cameras off again in OnDestroy, so the cameras are on while
 * the object lives.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
    public class EffectSecond : SelririxMonoBehaviour
    {
        public float effectSecond;

        private void Start()
        {
            SceneSelririxMonoBehaviour<EffectAdditiveCameraManager>.Instance.On();
            SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager>.Instance.On();

            GameObject.Destroy(this.gameObject, this.effectSecond);
        }

        private void OnDestroy()
        {
            SceneSelririxMonoBehaviour<EffectAdditiveCameraManager>.Instance.Off();
            SceneSelririxMonoBehaviour<EffectAdditive3DCameraManager>.Instance.Off();
        }
    }
}
