/*
 * Toggles a private pause flag each time this object gets a mouse-down. While paused, the switch
 * image shows the on image's sprite through an override; on resume the override is cleared. After
 * the image changes, the matching pause or resume event is raised so other code can react.
 */
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle {
	/// <summary>
	/// バトルゲーム速度ポーズ制御
	/// </summary>
	public class BattleSystemGameSpeedPauseController : Framework.SelririxMonoBehaviour {
		//--------------------------------------------------------------
		#region フィールド
		//--------------------------------------------------------------
		/// <summary>
		/// スイッチアクティブ画像
		/// </summary>
		public Image switchOnImage;

		/// <summary>
		/// スイッチ画像
		/// </summary>
		public Image switchImage;
		#endregion

		//--------------------------------------------------------------
		#region プロパティ
		//--------------------------------------------------------------
		/// <summary>
		/// ポーズ中かどうか
		/// </summary>
		private bool isPause;
		#endregion

		//--------------------------------------------------------------
		#region メソッド
		//--------------------------------------------------------------
		/// <summary>
		/// ポーズされた際に実行されるリスナー
		/// </summary>
		public event System.Action onPauseListener;

		/// <summary>
		/// ポーズ解除された際に実行されるリスナー
		/// </summary>
		public event System.Action onResumeListener;

		/// <summary>
		/// ポーズボタンがマウスダウンされた際に実行される
		/// </summary>
		public void OnMouseDown() {
			// Clicks alternate from an unpaused start: the first click pauses, the second resumes,
			// and so on, and the image always changes before the event is raised.
			if (isPause) {
				isPause = false;
				SwitchOff();
				onResumeListener();
			} else {
				isPause = true;
				SwitchOn();
				onPauseListener();
			}
		}

		//--------------------------------------------------------------
		#region スイッチ処理
		/// <summary>
		/// スイッチをONにする
		/// </summary>
		private void SwitchOn() {
			// overrideSprite is drawn in place of the Image's own sprite, which itself stays
			// untouched.
			switchImage.overrideSprite = switchOnImage.sprite;
		}

		/// <summary>
		/// スイッチをOFFにする
		/// </summary>
		private void SwitchOff() {
			// With no override the Image falls back to its own sprite, which gives the off look.
			switchImage.overrideSprite = null;
		}
		#endregion
		#endregion
	}
}
