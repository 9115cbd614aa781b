namespace Selririx.Moefan.Controllers.Battle {
	/// <summary>
	/// バトル中の設定制御
	/// </summary>
	public class BattleSystemSettingsController : Framework.SelririxMonoBehaviour {
		//--------------------------------------------------------------
		#region メソッド
		//--------------------------------------------------------------
		/// <summary>
		/// スイッチをオンの状態にする
		/// </summary>
		public void SwitchOn() {
		}

		/// <summary>
		/// スイッチをオフの状態にする
		/// </summary>
		public void SwitchOff() {
		}
		#endregion
	}
}
