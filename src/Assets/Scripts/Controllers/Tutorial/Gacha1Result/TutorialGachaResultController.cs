/*
 * Runs the tutorial step shown after the first gacha result, as one UniRx chain where each step
 * starts only after the previous one completes. It plays an explanation talk, then a tap overlay
 * on the menu button, switches the global menu to the gacha layout, and then asks for limited taps
 * on the monsters button and then the monster list button. Finally it records progress and
 * advances the user's tutorial status to MonsterList1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UniRx;

namespace Selririx.Moefan.Controllers.Tutorial.Gacha1Result
{
    public class TutorialGachaResultController : TutorialSimpleController
    {
        public GameObject showMenuOverlay;
        /// <summary>
        /// Set in the first overlay's setup callback so the monsters-tap step can close it; it
        /// stays null until that callback runs.
        /// </summary>
        private LimitedTapOverlayController showMenuOverlayController;

        public bool IsTutorial()
        {
            if (Selririx.Framework.ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus == User.TutorialStatus.Gacha1Result)
            {
                return true;
            }
            return false;
        }

        public void StartExplainTutorial()
        {
            var prefix = "Gacha1Result";
            // AddTo ties the subscription to this component, so the chain is disposed if the
            // component is destroyed mid-tutorial.
            Observable.FromCoroutine(() => StartTalk("{0}/Explain1".Formats(prefix), true, null, null, false))
                .SelectMany(StartOverlay(showMenuOverlay, showMenuOverlay.GetComponent<Button>(),
                    (c) =>
                    {
                        c.ShowBlackBoard = false;
                        c.SetCameraDepth(this.limitedTapCameraDepth);

                        showMenuOverlayController = c;
                    }))
                .SelectMany(() => ShowMenu())
                .SelectMany(StartLimitedTapLazily(()=>container.MonstersGameObject, ()=>container.MonstersButton, 
                    (c)=>{
                        showMenuOverlayController.Close();
                        c.ShowArrowPosition = ArrowPosition.Top;
                }))
                .SelectMany(StartLimitedTapLazily(()=>container.MonsterListGameObject, ()=>container.MonsterListButton, 
                    (c)=>{
                        c.ShowArrowPosition = ArrowPosition.Top;
                    }))
                .SelectMany(() => FinishTutorial()).Subscribe().AddTo(this);
        }

        private IEnumerator ShowMenu()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLayout(GlobalMenuManager.Layout.Gacha);
            // Gives the layout change one second before the next tap step begins.
            yield return new WaitForSeconds(1.0f);
        }

        private IEnumerator FinishTutorial()
        {
            var tutorialReportStatusDao = new TutorialReportStatusDao();
            // The KPI event is sent only when MarkStatus returns true, but the status update below
            // runs either way.
            if (tutorialReportStatusDao.MarkStatus (TutorialReportStatus.ReportStatus.GachaDrawEnded))
            {
                Selririx.Framework.ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.GachaDrawEnded.ToString());
            }
            Selririx.Framework.ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(User.TutorialStatus.MonsterList1);
            yield return null;
        }
    }
}
