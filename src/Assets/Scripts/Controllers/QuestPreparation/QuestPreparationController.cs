/*
 * Drives the quest preparation scene. Start takes the selected area and quest from
 * MemoryStorageManager and loads the quest top scene instead if either is absent. It prepares the
 * confirm view hidden and then shows helper selection. When a helper is picked, OnHelperSelected
 * hides that view and shows confirmation with the helper's monster; ShowHelperSelect reopens
 * helper selection. The tutorial, when active, starts last.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Tutorial.TeamOrganization1;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Controllers.QuestPreparation
{
	using Quest = Selririx.Moefan.Models.Entities.Quest;
	/// <summary>
	/// クエスト準備シーン: 助っ人選択 → 出撃確認 (メンバー選択) → バトル
	/// </summary>
	public class QuestPreparationController : SelririxMonoBehaviour
	{
		public QuestPreparationHelperSelectController questPreparationHelperSelectController;
		public QuestPreparationConfirmController questPreparationConfirmController;
		public TutorialTeamOrganizationController tutorialTeamOrganizationController;
		public Text headerTitleText;
		public Text headerMessageText;

		private void Start ()
		{
			Option<Area> area = MemoryStorageManager.Instance.PopLoad<Area> (MemoryStorageManager.StorageKey.SelectedArea);
			Option<Quest> quest = MemoryStorageManager.Instance.PopLoad<Quest> (MemoryStorageManager.StorageKey.SelectedQuest);
			// Both values are needed by both child controllers, so a missing one aborts setup
			// before any view is initialized.
			if (!area.IsDefined () || !quest.IsDefined ()) {
				SceneManager.Instance.Load (SceneNames.QuestTop);
				return;
			}

			// The confirm view is initialized up front but hidden, so OnHelperSelected only has to
			// show it.
			questPreparationConfirmController.Initialize (this, area.Get (), quest.Get ());
			questPreparationConfirmController.gameObject.SetActive (false);

			// The callback is assigned before Show, so the helper view already has it when it
			// becomes visible.
			questPreparationHelperSelectController.onHelperSelected = OnHelperSelected;
			questPreparationHelperSelectController.Initalize (area.Get (), quest.Get ());
			questPreparationHelperSelectController.Show (this);

			// Checked after both views are set up, so the tutorial starts on a fully prepared
			// scene.
			if (tutorialTeamOrganizationController.IsTutorial ()) {
				tutorialTeamOrganizationController.StartTutorial (this);
			}
		}

		private void OnHelperSelected (WrappedUserMonster helperMonster)
		{
			// Hide comes before Show so the two views are never visible together.
			questPreparationHelperSelectController.Hide ();
			questPreparationConfirmController.Show (helperMonster);
		}

		/// <summary>
		/// 出撃確認から助っ人選択に戻る
		/// </summary>
		public void ShowHelperSelect ()
		{
			questPreparationHelperSelectController.Show (this);
		}

		public void SetHeaderText (string title, string message)
		{
			headerTitleText.text = title;
			headerMessageText.text = message;
		}
	}
}
