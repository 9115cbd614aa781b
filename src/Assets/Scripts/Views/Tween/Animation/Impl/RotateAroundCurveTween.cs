/*
 * Each frame turns the target around center's position and axis by curve value times deltaTime
 * degrees, so the curve gives an angular speed in degrees per second.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class RotateAroundCurveTween : AbstractCurveTween
    {
        public GameObject center;
        public Vector3 axis;
        public bool reset;

        private Quaternion startRotation;

        protected override void InitPlay()
        {
            this.startRotation = this.target.transform.rotation;
        }

        protected override void CompletePlay()
        {
            if (this.reset)
            {
                // Only the rotation is restored; the position changed by orbiting stays.
                this.target.transform.rotation = this.startRotation;
            }
        }

        protected override void ApplyAnimation(float curveValue)
        {
            this.target.transform.RotateAround(this.center.transform.position, this.axis, curveValue * Time.deltaTime);
        }
    }
}
