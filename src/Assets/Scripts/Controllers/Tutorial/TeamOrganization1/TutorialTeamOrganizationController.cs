/*
 * Runs the first party-organization tutorial on the quest preparation screen as one ordered UniRx
 * chain of coroutines. StartTutorial takes the preparation controller and locks the return button.
 * It then alternates story talks with overlays. Tap-limited overlays wait for the player to pick a
 * helper, open member select, choose the last member cell and commit. Plain overlays mask the
 * organized-member and mission areas during explanations, and later steps close them through the
 * stored overlay fields. Tapping the battle start button finally moves the user's tutorial status
 * to Battle3.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.QuestPreparation;
using Selririx.Moefan.Managers;
using static Selririx.Moefan.Models.Entities.User;
using Selririx.Moefan.Utils.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TutorialStatus = Selririx.Moefan.Models.Entities.User.TutorialStatus;

namespace Selririx.Moefan.Controllers.Tutorial.TeamOrganization1
{
    /**
     * チュートリアル - パーティー編成1
     */
    public class TutorialTeamOrganizationController : TutorialSimpleController
    {
        public Button returnButton;
        public GameObject organizedMemberArea;
        public GameObject friendArea;
        public GameObject missionArea;
        public Button memberSelectButton;
        public Button memberSelectCommitButton;
        public Button battleStartButton;

        /// <summary>
        /// Set by StartTutorial; the wait coroutines and GetLastMonster read it, so none of them
        /// may run before that call.
        /// </summary>
        private QuestPreparationController questPreparationController;
        private LimitedTapOverlayController organizedMemberAreaOverlayController; // 編成済みエリアのマスク用
        private LimitedTapOverlayController friendAreaOverlayController; // 助っ人エリアのマスク用
        private LimitedTapOverlayController missionAreaOverlayController; // 任務エリアのマスク用
        
        /// <summary>
        /// True only while the current user's tutorial status is exactly TeamOrganization1; any
        /// earlier or later stage gives false.
        /// </summary>
        public bool IsTutorial()
        {
            return ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus == TutorialStatus.TeamOrganization1;
        }
        
        public void StartTutorial(QuestPreparationController questPreparationController)
        {
            this.questPreparationController = questPreparationController;
            
            // Story paths are built from this prefix, e.g. "{0}/Explain1" becomes
            // "TeamOrganization1/Explain1" for the tutorial resource loader.
            var prefix = "TeamOrganization1";

            // 戻るボタンを押せないように
            returnButton.interactable = false;
            
            // Each SelectMany starts its coroutine only after the previous one has finished, so
            // the steps run strictly in this order. Plain arguments such as friendArea are read
            // now, while the Lazily variants read their targets only when their step starts, which
            // GetLastMonster needs because the member cells may not exist yet.
            Observable.FromCoroutine(() => StartTalk("{0}/Explain1".Formats(prefix)))
                .SelectMany(WaitFriendCellMonstersLoaded)
                .SelectMany(StartLimitedTap(friendArea, null, (c) =>
                {
                    // Passing an onInitialize replaces the base defaults, so the default black
                    // board, bottom arrow and click pass-through are not applied to this overlay;
                    // the arrow is instead moved above the helper area and hidden.
                    c.MoveTopArrow(friendArea.GetComponent<RectTransform>());
                    c.ShowArrowPosition = ArrowPosition.None;
                    // Kept in a field because the per-cell onSelected handlers close it, and
                    // closing ends StartLimitedTap's wait; subscribing here relies on
                    // WaitFriendCellMonstersLoaded having already found the cells.
                    friendAreaOverlayController = c;

                    // 助っ人モンスターが選択されたら、閉じる
                    this.questPreparationController.questPreparationHelperSelectController
                        .GetFriendCharacterCells()
                        .ForEach(cell => cell.onSelected += _ => friendAreaOverlayController.Close());
                }))
                .SelectMany(StartOverlay(() => organizedMemberArea, (c) => organizedMemberAreaOverlayController = c))
                .SelectMany(StartTalk("{0}/Explain2".Formats(prefix)))
                .SelectMany(CloseOrganizedMemberArea)
                .SelectMany(StartTalk("{0}/Explain3".Formats(prefix)))
                .SelectMany(StartLimitedTapLazily(() => memberSelectButton.gameObject,
                    () => memberSelectButton,
                    (c) => c.ShowArrowPosition = ArrowPosition.Bottom))
                .SelectMany(StartTalk("{0}/Explain4".Formats(prefix)))
                .SelectMany(WaitCellsLoaded)
                .SelectMany(StartLimitedTapLazily(() => GetLastMonster(),
                    () => GetLastMonster().GetComponent<Button>(), 
                    (c) => c.ShowArrowPosition = ArrowPosition.Top))
                .SelectMany(StartLimitedTapLazily(() => memberSelectCommitButton.gameObject,
                    () => memberSelectCommitButton,
                    (c) => c.ShowArrowPosition = ArrowPosition.Top))
                .SelectMany(StartOverlay(() => organizedMemberArea, (c) => organizedMemberAreaOverlayController = c))
                .SelectMany(StartTalk("{0}/Explain5".Formats(prefix)))
                .SelectMany(CloseOrganizedMemberArea)
                .SelectMany(StartOverlay(() => missionArea, (c) => missionAreaOverlayController = c))
                .SelectMany(StartTalk("{0}/Explain6".Formats(prefix)))
                .SelectMany(CloseMissionAreaOverlayController)
                .SelectMany(StartTalk("{0}/Explain7".Formats(prefix)))
                .SelectMany(StartLimitedTapLazily(() => battleStartButton.gameObject, () => battleStartButton, (c) =>
                {
                    // Unlike the earlier taps this one turns the black board on; when the player
                    // taps the button and the overlay closes, the tutorial status is moved to
                    // Battle3.
                    c.ShowBlackBoard = true;
                    c.ShowArrowPosition = ArrowPosition.Top;
                    c.onClose += () => { ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(TutorialStatus.Battle3); };
                }))
                .Subscribe()
                .AddTo(this);
        }

        /// <summary>
        /// Closes whichever organized-member overlay StartOverlay stored last; the field is
        /// reassigned for the second mask, so each close must follow its own StartOverlay step.
        /// Yields one frame so it fits the coroutine chain.
        /// </summary>
        private IEnumerator CloseOrganizedMemberArea()
        {
            organizedMemberAreaOverlayController.Close();
            yield return null;
        }
        
        /// <summary>
        /// Closes the mission-area mask stored by the preceding StartOverlay step, then yields one
        /// frame.
        /// </summary>
        private IEnumerator CloseMissionAreaOverlayController()
        {
            missionAreaOverlayController.Close();
            yield return null;
        }

        /// <summary>
        /// Returns the GameObject of the final cell in the member select list; the chain calls it
        /// only after WaitCellsLoaded has seen at least three cells, so the option is not empty
        /// there.
        /// </summary>
        private GameObject GetLastMonster()
        {
            var cells = questPreparationController.questPreparationConfirmController.questPreparationMemberSelectController.GetCells();
            return cells.LastOption().Get().gameObject;
        }

        /// <summary>
        /// Polls once per frame until the helper list shows at least one friend cell, then turns
        /// off detail opening on every cell found at that moment.
        /// </summary>
        private IEnumerator WaitFriendCellMonstersLoaded()
        {
            var friendCharacterCells = new System.Collections.Generic.List<FriendGridController>();

            // セルが複数データ表示されるのを待つ
            while (true)
            {
                friendCharacterCells = this.questPreparationController.questPreparationHelperSelectController
                    .GetFriendCharacterCells();
                
                if (friendCharacterCells.Count > 0)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
            
            foreach (var cell in friendCharacterCells)
            {
                cell.GetUserMonsterCellController().DetailEnable = false;
            }
        }
        
        /// <summary>
        /// Polls each frame until the member select list holds three or more cells, then turns off
        /// detail opening on each of them.
        /// </summary>
        private IEnumerator WaitCellsLoaded()
        {
            var cells = new System.Collections.Generic.List<Common.MonsterCell.UserMonsterCellController>();

            // セルが3つ表示されるのを待つ
            while (true)
            {
                cells = questPreparationController.questPreparationConfirmController.questPreparationMemberSelectController.GetCells();

                if (cells.Count >= 3)
                {
                    break;
                }
                
                yield return new WaitForEndOfFrame();
            }

            // 詳細開くのをオフにしておく
            foreach (var cell in cells)
            {
                cell.DetailEnable = false;
            }
        }
        
        /// <summary>
        /// Pauses for one second of scaled game time.
        /// </summary>
        private IEnumerator Wait()
        {
            yield return new WaitForSeconds(1f);
        }
    }
}
