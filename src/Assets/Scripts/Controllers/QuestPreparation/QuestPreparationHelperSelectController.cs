/*
 * Builds the helper-selection grid for quest preparation. Initalize creates the data access
 * objects and subscribes to sort changes, then renders cells either at once from stored helper
 * data or inside the helper service's update callback. Rendering puts friends first and
 * non-friends after, and creates one grid cell per helper. Tapping a cell passes its wrapped
 * monster to onHelperSelected, and a sort change reorders the cells and switches what each cell
 * shows. Show and Hide drive a tween player, and the first Show after Initalize skips the "In"
 * tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList.Sort;

namespace Selririx.Moefan.Controllers.QuestPreparation
{
	using Quest = Selririx.Moefan.Models.Entities.Quest;
	public class QuestPreparationHelperSelectController : SelririxMonoBehaviour
	{
		public GameObject friendCharacterCellPrefab;
		public GameObject friendCharacterCellGrid;
		public MonsterListSortOptionGroupController monsterListSortOptionGroupController;

		/// <summary>
		/// Header title
		/// </summary>
		public string headerTitle = "助っ人選択";

		/// <summary>
		/// Header message
		/// </summary>
		public string headerMessage = "クエストに連れて行く助っ人を選択してください。";

		/// <summary>
		/// Invoked without a null check when a cell is tapped, so it needs a subscriber before the
		/// user can tap.
		/// </summary>
		public Action<WrappedUserMonster> onHelperSelected;

		private List<FriendGridController> friendCharacterCells;
		private UserQuestHelperService userQuestHelperService;
		private UserQuestHelperDao userQuestHelperDao;
		private UserFriendDao userFriendDao;

		private Area area;
		private Quest quest;

		public void Initalize (Area area, Quest quest)
		{
			userFriendDao = new UserFriendDao ();
			userQuestHelperDao = new UserQuestHelperDao ();
			userQuestHelperService = new UserQuestHelperService (userQuestHelperDao);

			this.area = area;
			this.quest = quest;

			// キャラクター選択枠生成
			friendCharacterCells = new List<FriendGridController> ();
			monsterListSortOptionGroupController.onSortOptionChange += OnSortOptionChange;

			// ツラ打ち/フレもUserMonsterID, UserMonsterCache, UserCacheが欲しい
			// userMonsterCacheは Monster/UserMonster.GetUserMonsterCacheを使う
			isFirst = true;
			// Only one branch renders. In the update branch no cells exist until the callback
			// runs, so GetFriendCharacterCells returns an empty list until then.
			if (!userQuestHelperService.IsUpdated ()) { // データがなかったら
				// APIから取得して、生成
				userQuestHelperService.UpdateData (() => { // 同期してくれない
					QuestHelperRenderUI ();
				}, true);
			} else {
				// DBから生成
				QuestHelperRenderUI ();
			}
		}

		/// <summary>
		/// Returns the time the friendship formed. When the user has no friend record it returns
		/// the current time, which sorts that helper as the newest friendship.
		/// </summary>
		private DateTime GetUserFriendFormedTimeOrNow (long userId)
		{
			var userFriendOption = userFriendDao.FindByUserId (userId);
			if (userFriendOption.IsDefined ()) {
				var userFriend = userFriendOption.Get ();
				return userFriend.FormedTime;
			}
			return DateTime.Now;
		}

		private void QuestHelperRenderUI ()
		{
			List<UserQuestHelper> userQuestHelpers = userQuestHelperDao.SelectAll ();
			// Friends sort by leader monster rarity, then leader level, then formation time, then
			// user id, all descending. The time is compared as its "s" sortable string, so a later
			// friendship comes first when rarity and level tie. Non-friends sort by user level,
			// then user id.
			List<UserQuestHelper> helpers = new List<UserQuestHelper> ();
			// フレンズのみのソート
			var helpersInFriends = userQuestHelpers.Filter (qh => qh.isFriend)
				.Map (qh => new UniRx.Tuple<UserQuestHelper, DateTime> (qh, GetUserFriendFormedTimeOrNow (qh.user.id)))
				.OrderByDescending (t => t.Item1.user.leaderUserMonster.monster.rarity)
				.ThenByDescending (t => t.Item1.user.leaderUserMonster.level)
				.ThenByDescending (t => t.Item2.ToString ("s"))
				.ThenByDescending (t => t.Item1.user.id)
				.ToList ()
				.Map (t => t.Item1);
			// フレンズ以外
			var helpersInNotFriends = userQuestHelpers.FilterNot (qh => qh.isFriend)
				.OrderByDescending (v => v.user.level)
				.ThenByDescending (v => v.user.id)
				.ToList ();
			helpers.AddRange (helpersInFriends);
			helpers.AddRange (helpersInNotFriends);

			// Replaces the list reference created in Initalize, so callers holding the old list
			// won't see these cells.
			friendCharacterCells = new List<FriendGridController> ();
			foreach (var helper in helpers) {
				// １インスタンス生成
				GameObject instance = Instantiate (friendCharacterCellPrefab);
				FriendGridController cell = instance.GetComponent<FriendGridController> ();
				// Passing false makes the cell take the grid's local layout instead of keeping the
				// prefab's world position.
				cell.transform.SetParent (friendCharacterCellGrid.transform, false);
				cell.Initalize (helper);

				// セルが押されたら Action呼ぶ
				cell.onSelected += delegate(FriendGridController selectedCell) {
					// data から onHelperSelected を呼ぶ
					// WrappedUserMonsterのとき(userMonsterCache, userCacheがあるということ)
					WrappedUserMonster helperMonster = selectedCell.GetUserMonsterCellController ().WrappedUserMonster;
					onHelperSelected (helperMonster);
				};
				// リストに詰める
				friendCharacterCells.Add (cell);
			}
		}

		/// <summary>
		/// Skips cells whose controller is not set, sorts the wrapped monsters, then moves each
		/// matching cell to the last sibling. For monsters A, B, C in that order, A goes last, then
		/// B, then C, leaving A, B, C at the end. Unset cells are never moved, so they stay ahead
		/// of every sorted cell.
		/// </summary>
		public void OnSortOptionChange (MonsterListSortOptionGroupController monsterListSortOptionGroupController, MonsterListSortOptionController monsterListSortOptionController)
		{
			var userCellControllers = friendCharacterCells
				.Map (l => l.GetUserMonsterCellController ())
				.Filter (l => l.IsSet ());
			var wrappedUserMonsters = userCellControllers.Map (l => l.WrappedUserMonster);
			monsterListSortOptionController.Sort (wrappedUserMonsters);

			// それぞれに（Controllerを取り出して）適用
			foreach (WrappedUserMonster m in wrappedUserMonsters) {
				var cell = userCellControllers.Find (l => l.WrappedUserMonster.IsSameMonster (m));
				var friendGridCellController = friendCharacterCells.Find (l => l.GetUserMonsterCellController () == cell);
				friendGridCellController.gameObject.transform.SetAsLastSibling ();
				ApplyCurrentInfoType (monsterListSortOptionController, cell);
			}
		}

		/// <summary>
		/// Sort kinds other than Level, Rarity and Element leave the cell's InfoType unchanged.
		/// </summary>
		private void ApplyCurrentInfoType (MonsterListSortOptionController monsterListSortOptionController, UserMonsterCellController cellController)
		{
			switch (monsterListSortOptionController.GetKind ()) {
				case MonsterListSortOptionController.Kind.Level:
					cellController.InfoType = UserMonsterCellController.Info.Level;
					break;
				case MonsterListSortOptionController.Kind.Rarity:
					cellController.InfoType = UserMonsterCellController.Info.Rarity;
					break;
				case MonsterListSortOptionController.Kind.Element:
					cellController.InfoType = UserMonsterCellController.Info.LevelOrRarity;
					break;
			}
		}

		/// <summary>
		/// Set to true in Initalize and cleared by the first Show.
		/// </summary>
		bool isFirst;
		/// <summary>
		/// Show screen
		/// </summary>
		public void Show (QuestPreparationController questPreparationController)
		{
			// Activated before the tween runs, because an inactive object would not animate.
			gameObject.SetActive (true);
			// Set header
			questPreparationController.SetHeaderText (headerTitle, headerMessage);

			PlayAnimation (true);
		}
		/// <summary>
		/// Hide screen
		/// </summary>
		public void Hide ()
		{
			// Plays "LeftOut" only; the object stays active after the tween.
			PlayAnimation (false, () => {
			});
		}

		private void PlayAnimation (bool isIn, Action callback = null)
		{
			// Needs a BasicTweenPlayer on this same object.
			var player = GetComponent<Selririx.Moefan.Views.Tween.Player.Impl.BasicTweenPlayer> ();
			if (isIn) {
				// On the first Show any callback runs at once and no tween plays.
				if (isFirst) { // 画面遷移に影響しないように.
					isFirst = false;
					if (callback != null) {
						callback ();
					}
				} else {
					// Stops the running tween so that an interrupted Hide or Show does not overlap
					// the new one.
					player.StopCurrent ();
					player.Play ("In", callback);
				}
			} else {
				player.StopCurrent ();
				player.Play ("LeftOut", callback);
			}
		}

		/// <summary>
		/// Saves the area and quest given to Initalize before loading the quest top scene.
		/// </summary>
		public void OnReturnExec ()
		{
			// メモリストレージにエリア、クエストのデータを保存する
			MemoryStorageManager.Instance.Save (MemoryStorageManager.StorageKey.SelectedArea, area);
			MemoryStorageManager.Instance.Save (MemoryStorageManager.StorageKey.SelectedQuest, quest);

			// 画面を戻す
			SceneManager.Instance.Load (SceneNames.QuestTop);
		}

		/// <summary>
		/// Returns the live list, which is empty until a render finishes.
		/// </summary>
		public List<FriendGridController> GetFriendCharacterCells ()
		{
			return friendCharacterCells;
		}
	}
}
