/*
 * Plays an attack flight with iTween. The object snaps to its parent's position, then moves along
 * a three-point path while its scale grows, and both tweens take allChangeSecond. The path goes up
 * by half the parent's height, sideways by half its width toward the target's side, then to 200
 * units above the target. The coroutine waits the same time and then restores the rotation it had
 * on entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Framework;


namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyMonsterAttackImageController : SelririxMonoBehaviour
    {

        public IEnumerator DoAttackEffect(Vector3 targetPosition, float allChangeSecond)
        {
            // The parent's z is dropped, so the flight starts at z 0.
            Vector3 parentPos = this.transform.parent.position;
            Vector2 parentSize = this.transform.parent.GetComponent<RectTransform>().sizeDelta;
            Vector3 originPosition = new Vector3(parentPos.x, parentPos.y);
            Quaternion originRotation = this.transform.rotation;

            float newPosX = originPosition.x;
            float newPosY = originPosition.y ;

            Vector3 newOriginPosition = new Vector3(newPosX, newPosY, 0);

            this.transform.position = newOriginPosition;

            // The side is chosen by the target's x. For example, with the parent at x 100 and
            // width 80, a target at x 300 gives 140 and a target at x 50 gives 60.
            float xx = newOriginPosition.x - parentSize.x / 2;
            if (targetPosition.x > newPosX)
            {
                xx = newOriginPosition.x + parentSize.x / 2;
            }
            float newTargetY = targetPosition.y + 200;
            Vector3 newTargetPosition = new Vector3(targetPosition.x, newTargetY, targetPosition.z);

            iTween.MoveTo(gameObject, iTween.Hash(
                "path", new Vector3[]{ new Vector3(newOriginPosition.x, newOriginPosition.y + parentSize.y / 2, 0), new Vector3(xx, newOriginPosition.y, 0), newTargetPosition },
                "easetype", iTween.EaseType.easeInOutQuad,
                "time", allChangeSecond
                ));
            Vector3 defaultScale = this.transform.localScale;
            // X and Y are multiplied by 14 and Z is set to 1, so a local scale of (0.5, 0.5, 1)
            // grows to (7, 7, 1).
            float newX = defaultScale.x * 14;
            float newY = defaultScale.y * 14; 
            iTween.ScaleTo(gameObject, iTween.Hash(
                "scale", new Vector3(newX, newY, 1),
                "includechildren", false,
                "easetype", iTween.EaseType.easeInQuad,
                "time", allChangeSecond
                ));

            //同じ値、同じ時間で経過
            yield return new WaitForSeconds(allChangeSecond);

            // Only the rotation is restored; position and scale stay where the tweens leave them.
            this.transform.rotation = originRotation;
        }

    }
}
