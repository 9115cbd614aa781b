/*
 * Plays the boss encounter effect as a coroutine. It hides the warning, uses iTween to fade the
 * background image's alpha from 0 to 0.5, and shows the warning for the effect time. It then fades
 * the alpha back to 0. Each wait equals its tween time, so with the defaults the caller waits 1 +
 * 3 + 1 = 5 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle {
	/// <summary>
	/// ボスバトルの演出などを制御する.
	/// </summary>
	public class BossBattleController: Framework.SelririxMonoBehaviour {
		/// <summary>バックグラウンド</summary>
		public Image backgroundObject;

		/// <summary>ワーニング</summary>
		public GameObject warningGameObject;

		/// <summary>ボス出現フェードイン時間</summary>
		public float bossEncountFadeInSecond = 1.0f;

		/// <summary>ボス出現演出時間</summary>
		public float bossEncountEffectSecond = 3.0f;

		/// <summary>ボス出現フェードアウト時間</summary>
		public float bossEncountFadeOutSecond = 1.0f;


		/// <summary>ボス出現演出を実行する; </summary>
		public IEnumerator DoEncountEffect() {
			warningGameObject.SetActive(false);

			// A zero-time tween snaps alpha to 0 so that the fade-in always starts from
			// transparent.
			iTween.ColorTo(backgroundObject.gameObject, iTween.Hash("a", 0, "time", 0));
			iTween.ColorTo(backgroundObject.gameObject, iTween.Hash("a", 0.5f, "time", bossEncountFadeInSecond));
			yield return new WaitForSeconds(bossEncountFadeInSecond);

			warningGameObject.SetActive(true);
			yield return new WaitForSeconds(bossEncountEffectSecond);

			iTween.ColorTo(backgroundObject.gameObject, iTween.Hash("a", 0, "time", bossEncountFadeOutSecond));
			yield return new WaitForSeconds(bossEncountFadeOutSecond);
		}
	}
}
