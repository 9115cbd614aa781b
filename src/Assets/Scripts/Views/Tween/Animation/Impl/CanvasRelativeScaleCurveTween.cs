/*
 * Animates a CanvasRelativeScaler's RelativeScale by a curve value. It either sets x and y to the
 * value or multiplies the scale captured at play start, and with reset it restores that scale when
 * play completes.
 */
using Selririx.Moefan.Views.UI;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class CanvasRelativeScaleCurveTween : AbstractCurveTween
    {
        public bool reset;
        public bool absolute;

        private Vector3 startScale;

        private CanvasRelativeScaler scaler;

        protected override void InitPlay()
        {
            if (this.scaler == null)
            {
                this.scaler = target.GetComponent<CanvasRelativeScaler>();
            }

            this.startScale = this.scaler.RelativeScale;
        }

        protected override void CompletePlay()
        {
            if (this.reset)
            {
                this.scaler.RelativeScale = this.startScale;
            }
        }

        protected override void ApplyAnimation(float curveValue)
        {
            if (this.absolute)
            {
                this.scaler.RelativeScale = new Vector3(curveValue, curveValue, this.startScale.z);
            }
            else
            {
                // Example: start scale (2, 2, 1) and curve value 0.5 give (1, 1, 1); z always
                // keeps its start value.
                this.scaler.RelativeScale = new Vector3(this.startScale.x * curveValue, this.startScale.y * curveValue, this.startScale.z);
            }
        }
    }
}
