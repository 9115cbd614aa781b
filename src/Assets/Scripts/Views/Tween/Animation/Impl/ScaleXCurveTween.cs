/*
 * Animates only the target's local x scale from a curve value, either directly or as a multiple of
 * the x scale at play start, keeping the current y and z. With reset, the whole start scale
 * returns on completion.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class ScaleXCurveTween : AbstractCurveTween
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
            if (absolute)
            {
                this.target.transform.localScale = new Vector3(curveValue, this.target.transform.localScale.y, this.target.transform.localScale.z);
            }
            else
            {
                // Example: start x 2 and value 1.5 give x 3.
                this.target.transform.localScale = new Vector3(this.startScale.x * curveValue, this.target.transform.localScale.y, this.target.transform.localScale.z);
            }
        }
    }
}
