/*
 * Shows a message with the before, after and added point counts.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// 魔力（クエストポイント）の獲得・回復の表示
	/// </summary>
	public class PopupWindowQuestPointGet : SelririxMonoBehaviour {

		public Text messageText;
		public Text beforeText;
		public Text afterText;
		public Text addText;

		public void Initialize(string message, int before, int after, int add) {
			this.messageText.text = message;
			this.beforeText.text = before.ToString ();
			this.afterText.text = after.ToString ();
			// add 5 shows +5. after is passed in, not computed from before + add.
			this.addText.text = "+{0}".Formats (add);
		}
	}
}
