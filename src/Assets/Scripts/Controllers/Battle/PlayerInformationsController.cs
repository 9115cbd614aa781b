/*
 * Controls the player information area, moving it off the bottom of the screen or showing and
 * hiding it at once. Every method is a coroutine, so it can be sequenced with other effects, and
 * its body runs only when iteration starts.
 */
using System.Collections;
using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// プレイヤーの名前などが書いてあるエリア
	/// </summary>
	public class PlayerInformationsController : SelririxMonoBehaviour
	{
		/// <summary>
		/// 下端に移動するのに掛かる時間
		/// </summary>
		private float movingOutDownwardTime = 0.3f;

		/// <summary>
		/// すっと下端に退場する
		/// </summary>
		/// <returns>The out downward.</returns>
		public IEnumerator MoveOutDownward()
		{
			// orthographicSize is half the view height in world units. With 5, a height of 100 and
			// a scale of 0.01, the target y is -5 - 2 = -7, below the bottom edge.
			var cameraHalfHeight = Camera.main.orthographicSize;
			var myDoubleHeight = rectTransform.sizeDelta.y * 2f * transform.lossyScale.y;
			iTween.MoveTo(
				gameObject,
				iTween.Hash("y", (-1f * cameraHalfHeight - myDoubleHeight), "time", movingOutDownwardTime, "easetype", iTween.EaseType.easeOutCubic)
			);

			// The wait matches the tween time, so a caller resumes once the move has finished.
			yield return new WaitForSeconds(movingOutDownwardTime);
		}

		/// <summary>
		/// すっと位置に出現する、複数回モンスター選択に戻った時に便利
		/// </summary>
		/// <returns>The appear.</returns>
		public IEnumerator Appear()
		{
			gameObject.SetActive(true);
			yield return null;
		}

		/// <summary>
		/// すっと位置に消失する、あっという間にモンスター選択画面に移ると便利
		/// </summary>
		/// <returns>The disappear.</returns>
		public IEnumerator Disappear()
		{
			gameObject.SetActive(false);
			yield return null;
		}

	}
}
