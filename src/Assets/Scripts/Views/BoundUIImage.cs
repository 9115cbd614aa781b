/*
 * Drops a UI object from beforePosition to targetPosition with a bouncing iTween move when it
 * starts, then calls the registered listeners once boundSecond has passed.
 */
using UnityEngine;
using System.Collections;
using Selririx.Framework;

namespace Selririx.Moefan.Views
{
    public class BoundUIImage : SelririxMonoBehaviour
    {
        public Vector3 beforePosition;

        public Vector3 targetPosition;

        public float boundSecond = 1.0f;

        private IEnumerator Start()
        {
            this.gameObject.transform.position = this.beforePosition;

            iTween.MoveTo(base.gameObject, iTween.Hash(
                "position", this.targetPosition,
                "easetype", iTween.EaseType.easeOutBounce,
                "time", this.boundSecond
            ));

            yield return new WaitForSeconds(boundSecond);

            if (animationEndedListener != null)
            {
                animationEndedListener();
            }
        }

        /// <summary>
        /// Stops the tween and snaps to the target; the Start coroutine keeps waiting, so the
        /// listeners still fire when boundSecond ends.
        /// </summary>
        public void StopAnimation()
        {
            iTween.Stop(this.gameObject);
            this.gameObject.transform.position = this.targetPosition;
        }

        private System.Action animationEndedListener;

        public void SetAnimationEndedListener(System.Action listener)
        {
            // Uses += so every registered listener is combined and called; one added after the
            // wait has ended is never called.
            this.animationEndedListener += listener;
        }
    }
}
