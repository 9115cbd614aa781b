/*
 * Animates the target's local scale by a curve value. With absolute, x and y are set to the value;
 * otherwise the scale captured at play start is multiplied by it. z keeps its start value, and
 * reset restores the start scale on completion.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class ScaleCurveTween : AbstractCurveTween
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
                this.target.transform.localScale = new Vector3(curveValue, curveValue, this.startScale.z);
            }
            else
            {
                // Example: start scale (2, 2, 1) and value 0.5 give (1, 1, 1).
                this.target.transform.localScale = new Vector3(this.startScale.x * curveValue, this.startScale.y * curveValue, this.startScale.z);
            }
        }
    }
}
