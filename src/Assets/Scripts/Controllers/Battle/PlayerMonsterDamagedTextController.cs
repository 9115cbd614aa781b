/*
 * Animates a damage number. DoEffect shows the text, raises it by one thirtieth of its world
 * height over upSecond, then moves it to targetPosition while shrinking it to 0.3 scale over
 * moveSecond. The coroutine ends when both phases have elapsed.
 */
using Selririx.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterDamagedTextController : SelririxMonoBehaviour
	{
		private Vector3 originPosition;
		private readonly Vector3 EffectMovedScale = Vector3.one * 0.3f;
		public IEnumerator DoEffect(long damage, float upSecond, float moveSecond, Vector3 targetPosition)
		{
			var text = GetComponent<Text>();
			text.enabled = true;

			var size = GetWorldSize();
			// e.g. a world height of 60 gives a rise of 2.
			var vy = size.y / 30.0f;
			iTween.MoveAdd(gameObject, iTween.Hash("y", vy, "includechildren", false, "time", upSecond));
			text.text = string.Format("{0}", (int)damage);

			yield return new WaitForSeconds(upSecond);

			iTween.MoveTo(gameObject, iTween.Hash("position", targetPosition, "includechildren", false, "time", moveSecond, "easeType", iTween.EaseType.easeInSine));
			iTween.ScaleTo(gameObject, iTween.Hash("scale", EffectMovedScale, "time", moveSecond, "easeType", iTween.EaseType.easeInSine));

			yield return new WaitForSeconds(moveSecond);
		}
	}
}
