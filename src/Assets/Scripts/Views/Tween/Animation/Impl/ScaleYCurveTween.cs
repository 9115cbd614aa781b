/*
 * Animates only the target's local y scale from a curve value, either directly or as a multiple of
 * the y scale at play start, keeping the current x and z. With reset, the whole start scale
 * returns on completion.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class ScaleYCurveTween : AbstractCurveTween
    {
        public bool reset;
        public bool absolute;

        private Vector3 startScale;

        protected override void InitPlay()
        {
            this.startScale = this.target.transform.localScale;
        }

        protected override void CompletePlay()
        {
            if (this.reset)
            {
                this.target.transform.localScale = this.startScale;
            }
        }

        protected override void ApplyAnimation(float curveValue)
        {
            if (this.absolute)
            {
                this.target.transform.localScale = new Vector3(this.target.transform.localScale.x, curveValue, this.target.transform.localScale.z);
            }
            else
            {
                // Example: start y 2 and value 0.25 give y 0.5.
                this.target.transform.localScale = new Vector3(this.target.transform.localScale.x, this.startScale.y * curveValue, this.target.transform.localScale.z);
            }
        }
    }
}
