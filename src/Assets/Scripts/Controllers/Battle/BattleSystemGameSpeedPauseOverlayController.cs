/*
 * Shows or hides the overlay by activating or deactivating its own GameObject, which also switches
 * its children and this component along with it.
 */
namespace Selririx.Moefan.Controllers.Battle {
	/// <summary>
	/// バトルゲーム速度オーバーレイ制御
	/// </summary>
	public class BattleSystemGameSpeedPauseOverlayController : Framework.SelririxMonoBehaviour {
		//--------------------------------------------------------------
		#region メソッド
		//--------------------------------------------------------------
		/// <summary>
		/// 表示状態にする
		/// </summary>
		public void Show() {
			gameObject.SetActive(true);
		}

		/// <summary>
		/// 非表示状態にする
		/// </summary>
		public void Hide() {
			gameObject.SetActive(false);
		}
		#endregion
	}
}
