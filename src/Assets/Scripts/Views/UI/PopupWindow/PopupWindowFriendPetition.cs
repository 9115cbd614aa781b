/*
 * Fills the friend request texts from the helper's user. The nickname appears both on its own and
 * inside the question.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// 助っ人へのフレンド申請の確認
	/// </summary>
	public class PopupWindowFriendPetition : SelririxMonoBehaviour {

		public Text nicknameText;
		public Text levelText;
		public Text messageText;

		public void Initialize(UserQuestHelper helper) {
			this.nicknameText.text = helper.user.nickname;
			// Formats calls string.Format, so level 12 shows as Lv.12.
			this.levelText.text = "Lv.{0}".Formats (helper.user.level);
			this.messageText.text = "{0}さんにフレンド申請しますか？".Formats (helper.user.nickname);
		}
	}
}
