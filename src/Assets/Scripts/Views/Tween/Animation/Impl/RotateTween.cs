/*
 * Spins the target about axis at rate full turns per second, turning 360 * rate degrees scaled by
 * deltaTime each frame, and calls the completion callback after time seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class RotateTween : AbstractTween
    {
        public float time;
        public Vector3 axis;
        public float rate;

        protected override void PlayStart(Action callback)
        {
            base.StartCoroutine(this.Loop());
            base.StartCoroutine(this.CallCallback(callback));
        }

        private IEnumerator Loop()
        {
            while (true)
            {
                this.target.transform.Rotate(this.axis, 360 * this.rate * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
        }


        private IEnumerator CallCallback(Action callback)
        {
            yield return new WaitForSeconds(this.time);
            // The spin keeps going after the callback; only Stop ends the Loop coroutine.
            callback();
        }
    }
}
