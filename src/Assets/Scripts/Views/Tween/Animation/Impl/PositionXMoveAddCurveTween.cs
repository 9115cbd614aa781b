/*
 * Moves the target along x by positionX times each curve value, measured from its x at play start.
 * isLocal selects local or world space, and y and z are left as they are on each frame.
 */
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class PositionXMoveAddCurveTween : AbstractCurveTween
    {
        public float positionX;
        public bool isLocal;

        private float startX;


        protected override void InitPlay()
        {
            if (this.isLocal)
            {
                this.startX = target.transform.localPosition.x;
            }
            else
            {
                this.startX = target.transform.position.x;
            }
        }

        protected override void ApplyAnimation(float curveValue)
        {
            // Example: start x 10, positionX 5 and curve value 0.4 place x at 12.
            float diffX = this.positionX * curveValue;

            lock (this.target)
            {
                if (isLocal)
                {
                    this.target.transform.localPosition = new Vector3(this.startX + diffX, this.target.transform.localPosition.y, this.target.transform.localPosition.z);
                }
                else
                {
                    this.target.transform.position = new Vector3(this.startX + diffX, this.target.transform.position.y, this.target.transform.position.z);
                }
            }
        }
    }
}
