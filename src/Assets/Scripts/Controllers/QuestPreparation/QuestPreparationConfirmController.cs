using System;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.TeamOrganization;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.QuestPreparation
{
	using Quest = Selririx.Moefan.Models.Entities.Quest;
	/// <summary>
	/// 出撃確認: 編成 (メンバー選択)、助っ人、任務を表示し、クエストを開始する
	/// </summary>
	public class QuestPreparationConfirmController : SelririxMonoBehaviour
	{
		public TeamOrganizationLayoutController teamOrganizationLayoutController;
		public QuestPreparationMemberSelectController questPreparationMemberSelectController;
		public List<MissionCompleteController> missionCompleteControllers;

		public string headerTitle = "出撃確認";
		public string headerMessage = "編成を確認して出撃してください。";
		public string memberSelectHeaderTitle = "メンバー選択";
		public string memberSelectHeaderMessage = "クエストに連れて行くモン娘を選択してください。";

		private QuestPreparationController questPreparationController;
		private Area area;
		private Quest quest;
		private WrappedUserMonster helperMonster;
		private bool isMemberSelecting;

		public void Initialize (QuestPreparationController questPreparationController, Area area, Quest quest)
		{
			this.questPreparationController = questPreparationController;
			this.area = area;
			this.quest = quest;

			var teamOrganizationDao = new TeamOrgnaizationDao ();
			teamOrganizationLayoutController.Initialize (area.GetCapacity (quest.level), teamOrganizationDao.FindByAreaIdAndLevel (area.id, quest.level));
			questPreparationMemberSelectController.Initalize ();
			questPreparationMemberSelectController.gameObject.SetActive (false);

			// Bounded by both counts: extra controllers stay unset and extra missions are not
			// shown.
			for (int i = 0; i < missionCompleteControllers.Count && i < quest.missions.Count; i++) {
				missionCompleteControllers [i].SetMission (quest.missions [i]);
			}
		}

		/// <summary>
		/// 助っ人を決めて表示する
		/// </summary>
		public void Show (WrappedUserMonster helperMonster)
		{
			this.helperMonster = helperMonster;
			teamOrganizationLayoutController.SetFriendMonster (helperMonster);

			gameObject.SetActive (true);
			questPreparationController.SetHeaderText (headerTitle, headerMessage);
			GetComponent<BasicTweenPlayer> ().Play ("In");
		}

		/// <summary>
		/// メンバー選択ボタン
		/// </summary>
		public void OnMemberSelect ()
		{
			isMemberSelecting = true;
			questPreparationController.SetHeaderText (memberSelectHeaderTitle, memberSelectHeaderMessage);
			questPreparationMemberSelectController.Show (this, teamOrganizationLayoutController);
		}

		/// <summary>
		/// メンバー選択の決定
		/// </summary>
		public void OnMemberSelectCommit ()
		{
			isMemberSelecting = false;
			questPreparationMemberSelectController.Hide ();
			questPreparationController.SetHeaderText (headerTitle, headerMessage);
		}

		/// <summary>
		/// 戻るボタン: メンバー選択中なら編成を元に戻して閉じ、そうでなければ助っ人選択に戻る
		/// </summary>
		public void OnReturnExec ()
		{
			if (isMemberSelecting) {
				isMemberSelecting = false;
				// Going back while selecting members restores the formation from before the
				// selection.
				questPreparationMemberSelectController.Revert ();
				questPreparationMemberSelectController.Hide ();
				questPreparationController.SetHeaderText (headerTitle, headerMessage);
				return;
			}

			GetComponent<BasicTweenPlayer> ().Play ("RightOut");
			questPreparationController.ShowHelperSelect ();
		}

		/// <summary>
		/// 出撃ボタン: クエストを開始してバトルへ
		/// </summary>
		public void OnBattleStart ()
		{
			List<UserMonsterCellController> cells = teamOrganizationLayoutController.OrganizedMonsterCells;
			// Slot 0 is the leader. The start is refused without one, and this assumes the list
			// has at least one cell.
			if (!cells [0].IsSet ()) {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow ("確認", "リーダーのモン娘は必ず設定してください。", (Action)null);
				return;
			}

			var monsterIds = new List<long> ();
			var details = new List<TeamOrganizationDetail> ();
			for (int i = 0; i < cells.Count; i++) {
				if (!cells [i].IsSet ()) {
					continue;
				}
				monsterIds.Add (cells [i].WrappedUserMonster.UserMonster.id);
				var detail = new TeamOrganizationDetail ();
				detail.userMonsterId = cells [i].WrappedUserMonster.UserMonster.id;
				// Priority is the slot index, not the position in details, so empty slots leave
				// gaps. For example, filled slots 0 and 2 give priorities 0 and 2.
				detail.priority = i;
				details.Add (detail);
			}

			var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
			var questStartRequest = new QuestStartRequest ();
			questStartRequest.questId = quest.id;
			// The start request is stored before the API call, whatever the call's outcome.
			new QuestStartRequestDao ().Save (questStartRequest);

			// The helper is always sent as Some, so Show must have run first and set
			// helperMonster.
			var apiRequest = new QuestTransactionStartApiRequest (quest.id, user.wallet.GetTotal (), monsterIds, new Some<long> (helperMonster.UserMonster.id));
			apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestTransaction>> (
				success => {
					new PlayedQuestDao ().Add (area.id, quest.id);

					var questTransactionDao = new QuestTransactionDao ();
					// The old transaction is deleted before the new one is saved, so only one is
					// stored.
					questTransactionDao.Delete ();

					var questTransaction = success.GetApiResponse ().Data.entry;
					questTransactionDao.Save (questTransaction);
					ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save (MemoryStorageManager.StorageKey.QuestTransaction, questTransaction);
					ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew (questTransaction.user);

					// The formation is saved only after the server accepts the start. It uses the
					// same area id and quest level key that Initialize loads from.
					new TeamOrgnaizationDao ().Save (area.id, quest.level, details);
					var storyPlan = new QuestResourceManager.StoryPlan (quest.id, QuestResourceManager.StoryPlan.Type.QuestBegin);
					var storyReadDao = new StoryReadDao ();
					var nextScene = SceneNames.Battle;
					// The opening story plays only if a scenario exists and has not been read. It
					// is marked read before loading, so the next start of this quest goes straight
					// to Battle.
					if (ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.IsScenarioExist (storyPlan) &&
						!storyReadDao.IsReadByIdAndType (storyPlan.questId, storyPlan.type.ToString ())) {
						ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save (MemoryStorageManager.StorageKey.StoryPlan, storyPlan);
						storyReadDao.Save (storyPlan.questId, storyPlan.type.ToString ());
						nextScene = SceneNames.BattleStory;
					}
					ApplicationSelririxMonoBehaviour<SceneManager>.Instance.LoadWithProgress (nextScene);
				}, null, null);
			apiRequest.Send ();
		}
	}
}
