/*
 * Animates a recovery number. DoEffect snaps the text to its parent's position and shows the
 * amount. It then raises the text by one thirtieth of its world height, ending after changeSecond.
 */
using Selririx.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterRecoveredTextController : SelririxMonoBehaviour
	{
		private Vector3 originPosition;
		public IEnumerator DoEffect(int recoveredLifePoint, float changeSecond)
		{
			var text = GetComponent<Text>();
			text.enabled = true;

			transform.position = transform.parent.transform.position;
			var size = GetWorldSize();
			var vy = size.y / 30.0f;
			iTween.MoveAdd(gameObject, iTween.Hash("y", vy, "includechildren", false, "time", changeSecond));
			text.text = string.Format("{0}", (int)recoveredLifePoint);

			yield return new WaitForSeconds(changeSecond);
		}
	}
}
