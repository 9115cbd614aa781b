/*
 * Start fills the three fields from the stored battle speed, and the getters parse the current
 * text back into floats.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// (デバッグ用) バトルの速度の入力
	/// </summary>
	public class PopupWindowChangeBattleSpeed : SelririxMonoBehaviour {

		public InputField activeSpeed;
		public InputField chainTime;
		public InputField penartyTime;

		void Start () {
			var speed = new BattleSpeedDao ().LoadOrException ();
			this.activeSpeed.text = speed.activeSpeed.ToString ();
			this.chainTime.text = speed.chainTime.ToString ();
			this.penartyTime.text = speed.penartyTime.ToString ();
		}

		public float GetActiveSpeed() {
			// float.Parse throws FormatException on empty or non-numeric text and uses the current
			// culture's decimal separator. The same applies to the other two getters.
			return float.Parse (this.activeSpeed.text);
		}

		public float GetChainTime() {
			return float.Parse (this.chainTime.text);
		}

		public float GetPenartyTime() {
			return float.Parse (this.penartyTime.text);
		}
	}
}
