/*
 * Moves the target along y by positionY times each curve value, measured from its y at play start.
 * isLocal selects local or world space, and x and z are left as they are on each frame.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class PositionYMoveAddCurveTween : AbstractCurveTween
    {
        public float positionY;
        public bool isLocal;

        private float startY;

        protected override void InitPlay()
        {
            if (this.isLocal)
            {
                this.startY = target.transform.localPosition.y;
            }
            else
            {
                this.startY = target.transform.position.y;
            }
        }

        protected override void ApplyAnimation(float curveValue)
        {
            // Example: start y 4, positionY -2 and curve value 0.5 place y at 3.
            float diffY = this.positionY * curveValue;

            lock (this.target)
            {
                if (this.isLocal)
                {
                    this.target.transform.localPosition = new Vector3(this.target.transform.localPosition.x, this.startY + diffY, this.target.transform.localPosition.z);
                }
                else
                {
                    this.target.transform.position = new Vector3(this.target.transform.position.x, this.startY + diffY, this.target.transform.position.z);
                }
            }
        }
    }
}
