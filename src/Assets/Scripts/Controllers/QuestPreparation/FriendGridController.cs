/*
 * Cell for one quest helper candidate. Initalize stores the UserQuestHelper and builds the leader
 * monster's cell from its MonsterParameter. It also fills the name and level and shows the friend
 * mark only when isFriend is true. Taps on the monster cell are re-raised as onSelected carrying
 * this controller, which is how listeners learn which helper was chosen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.QuestPreparation
{
	/// <summary>
	/// 助っ人選択のセル (助っ人のリーダーモンスター、名前、レベル、フレンドかどうか)
	/// </summary>
	public class FriendGridController : SelririxMonoBehaviour
	{
		public UserMonsterCellController userMonsterCellController;
		public Text nameText;
		public Text levelText;
		public GameObject friendMarkObject;

		/// <summary>
		/// Starts with an empty lambda, so raising it never hits a null delegate even when nothing
		/// has subscribed.
		/// </summary>
		public event Action<FriendGridController> onSelected = (c) => { };

		private UserQuestHelper helper;

		public void Initalize (UserQuestHelper helper)
		{
			this.helper = helper;

			MonsterParameterDao dao = new MonsterParameterDao ();
			MonsterParameter monsterParameter = dao.FindBy (helper.user.leaderUserMonster.monster).Get ();

			userMonsterCellController.SetMonster (new WrappedUserMonster (helper.user.leaderUserMonster, monsterParameter));
			userMonsterCellController.LoadImage ();
			userMonsterCellController.MarkableProtect = false;
			userMonsterCellController.MarkableFavorite = false;
			userMonsterCellController.DetailEnable = true;
			// The tapped cell argument is dropped; subscribers receive this grid controller
			// instead.
			userMonsterCellController.onTap += (c) => onSelected (this);

			nameText.text = helper.user.nickname;
			levelText.text = string.Format ("Lv.{0}", helper.user.level);
			friendMarkObject.SetActive (helper.isFriend);
		}

		public UserMonsterCellController GetUserMonsterCellController ()
		{
			return userMonsterCellController;
		}
	}
}
