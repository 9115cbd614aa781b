/*
 * Walks the user through the monster list tutorial as one chain of steps. It talks, waits until
 * the catalog cells exist, and has the user tap the newest monster cell. It then waits for the
 * detail window, has the user tap that window's return button, then oshimusuSelectButton, the
 * newest cell again and the commit button, and ends with a closing talk and a finish request. Each
 * SelectMany starts only after the previous step completes, so each wait has to come before the
 * tap whose target it waits for. The catalog controller passed to StartTutorial is kept in a field
 * and read by the helper methods.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Tutorial.MonsterList1
{
    public class TutorialMonsterListController : TutorialSimpleController
    {
        public Button returnButton;
        public Button oshimusuSelectButton;
        public Button oshimusuSelectCommitButton;

        readonly string UserMonsterDetailWindowReturnButtonTag = "UserMonsterDetailWindowReturnButton";
        readonly string MonsterSettingOKButtonTag = "PopupWindowButton1";

        /// <summary>
        /// Set by StartTutorial; GetLastMonster and WaitCellsLoaded read it, so they must not run
        /// before StartTutorial.
        /// </summary>
        MonsterCatalogController monsterCatalogController;
        LimitedTapOverlayController organizedMemberAreaOverlayController;
        LimitedTapOverlayController friendAreaOverlayController;
        LimitedTapOverlayController missionAreaOverlayController;
        /// <summary>
        /// Cached by GetUserMonsterDetailWindowReturnButton after its first tag lookup; later calls
        /// reuse it.
        /// </summary>
        Button windowReturnButton;
        Button okButton;

        /// <summary>
        /// True only while the current user's tutorial status is MonsterList1.
        /// </summary>
        public bool IsTutorial() {
            if (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus == User.TutorialStatus.MonsterList1) {
                return true;
            } else {
                return false;
            }
        }

        public void StartTutorial(
            MonsterCatalogController monsterCatalogController) {
            this.monsterCatalogController = monsterCatalogController;
            var prefix = "MonsterList1";

            // The return button is disabled before the chain starts, and nothing in this class
            // turns it back on.
            returnButton.interactable = false;

            // Targets are passed as lambdas, so each cell or button is looked up when its tap step
            // runs and not while the chain is being built, when the cells and the detail window
            // may not exist yet.
            Observable.FromCoroutine(() => StartTalk("{0}/Explain1".Formats(prefix))).
                SelectMany(WaitCellsLoaded).
                SelectMany(StartLimitedTapLazily(() => GetLastMonster(),
                                                 () => GetLastMonster().GetComponent<Button>(),
                                                 c => {
                                                     c.ShowArrowPosition = ArrowPosition.Top;
                                                 })).
                SelectMany(WaitDetailLoaded).
                SelectMany(StartTalk("{0}/Explain2".Formats(prefix))).
                SelectMany(StartLimitedTapLazily(() => GetUserMonsterDetailWindowReturnButton().gameObject,
                                                 () => GetUserMonsterDetailWindowReturnButton(),
                                                 c => {
                                                     c.ShowArrowPosition = ArrowPosition.Top;
                                                 })).
                SelectMany(StartTalk("{0}/Explain3".Formats(prefix))).
                SelectMany(StartLimitedTapLazily(() => oshimusuSelectButton.gameObject,
                                                 () => oshimusuSelectButton,
                                                 c => {
                                                     c.ShowArrowPosition = ArrowPosition.Top;
                                                 })).
                SelectMany(StartLimitedTapLazily(() => GetLastMonster(),
                                                 () => GetLastMonster().GetComponent<Button>(),
                                                 c => {
                                                     c.ShowArrowPosition = ArrowPosition.Top;
                                                 })).
                SelectMany(StartLimitedTapLazily(() => oshimusuSelectCommitButton.gameObject,
                                                 () => oshimusuSelectCommitButton,
                                                 c => {
                                                     c.ShowArrowPosition = ArrowPosition.Top;
                                                 })).
                SelectMany(StartTalk("{0}/Explain4".Formats(prefix), true, null, null, false)).
                SelectMany(SendTutorialFinish).
                Subscribe(_ => { }).AddTo(this);
        }

        IEnumerator CloseOrganizedMemberArea() {
            organizedMemberAreaOverlayController.Close();
            yield return null;
        }

        IEnumerator CloseMissionAreaOverlayController() {
            missionAreaOverlayController.Close();
            yield return null;
        }

        /// <summary>
        /// Picks the cell whose user monster has the largest id: ids 3, 10 and 7 sort to 3, 7, 10,
        /// and the cell for 10 is returned. Last throws on an empty list, which WaitCellsLoaded
        /// rules out by waiting for at least four cells.
        /// </summary>
        GameObject GetLastMonster() {
            var monsterController = monsterCatalogController.GetCells();
            return
                monsterController.OrderBy(l => l.WrappedUserMonster.UserMonster.id).Last().gameObject;
        }

        /// <summary>
        /// Relies on WaitDetailLoaded having run first; if no object has the tag, tmp is null and
        /// GetComponent throws.
        /// </summary>
        Button GetUserMonsterDetailWindowReturnButton() {
            if (windowReturnButton == null) {
                var tmp = GameObject.FindGameObjectWithTag(UserMonsterDetailWindowReturnButtonTag);
                windowReturnButton = tmp.GetComponent<Button>();
            }
            return windowReturnButton;
        }

        /// <summary>
        /// Polls at each frame end until the catalog holds four or more cells; there is no timeout.
        /// </summary>
        IEnumerator WaitCellsLoaded() {
            while (true) {
                var cells = monsterCatalogController.GetCells();
                if (cells.Count >= 4) break;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Finishes on the first frame a tagged return button is found, that is, once the detail
        /// window has opened after the cell tap.
        /// </summary>
        IEnumerator WaitDetailLoaded() {
            while (true) {
                var windowReturnButton = GameObject.FindGameObjectWithTag(UserMonsterDetailWindowReturnButtonTag);
                if (windowReturnButton != null) break;
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// The coroutine ends one frame after Send without waiting for the response, so all the
        /// finish work happens in the success handler.
        /// </summary>
        IEnumerator SendTutorialFinish() {
            var apiRequest = new TutorialFinishApiRequest();
            apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>(
                r => {
                    // On success the user is renewed from the response, a quest update is reserved
                    // and memory storage is cleared before the tutorial is left.
                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(r.GetApiResponse().Data.entry);
                    QuestService.ReserveUpdate();
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Clear();

                    var dao = new TutorialReportStatusDao();
                    // The KPI track is sent only when MarkStatus returns true.
                    if (dao.MarkStatus(TutorialReportStatus.ReportStatus.TutorialFinish)) {
                        ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(
                            KPIManager.TrackTarget.Tutorial,
                            TutorialReportStatus.ReportStatus.TutorialFinish.ToString());
                    }

                    // Sets the tutorial status to Clear and moves to the game start scene.
                    GoEnd(User.TutorialStatus.Clear, SceneNames.GameStart);
                },
                r => { return true; },
                null);
            apiRequest.Send();
            yield return null;
        }
    }
}
