/*
 * Animates a CanvasRelativePositioner's relativePosition as an offset from where it was when play
 * began, scaled by the curve value.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class CanvasRelativePositionAddCurveTween : AbstractCurveTween
    {
        public Vector2 position;

        private Moefan.Views.UI.CanvasRelativePositioner positioner;

        private Vector2 startPosition;

        protected override void InitPlay()
        {
            if (this.positioner == null)
            {
                this.positioner = target.GetComponent<Moefan.Views.UI.CanvasRelativePositioner>();
            }

            this.startPosition = this.positioner.relativePosition;
        }

        protected override void ApplyAnimation(float curveValue)
        {
            // Example: position (100, 0) and curve value 0.5 give start + (50, 0).
            Vector2 diffPosition = this.position * curveValue;
            positioner.relativePosition = this.startPosition + diffPosition;
        }
    }
}
