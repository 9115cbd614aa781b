/*
 * Runs the tutorial battle result screen. IsTutorial is true only for BattleResult1 or Home2.
 * StartTutorial runs FinishTutorial as a UniRx coroutine tied to this component's lifetime.
 * FinishTutorial moves BattleResult1 to Quest2, leaves Home2 unchanged, records SecondBattleEnded
 * and then loads the game start scene.
 */
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using System.Collections;
using UniRx;

namespace Selririx.Moefan.Controllers.Tutorial.BattleResult
{
    public class TutorialBattleResultController : TutorialSimpleController
    {
        /// <summary>
        /// チュートリアルのリザルトかどうか
        /// </summary>
        public bool IsTutorial()
        {
            if(UserDataManager.Instance.CurrentUser.tutorialStatus == Models.Entities.User.TutorialStatus.BattleResult1){
                return true;
            }

            if(UserDataManager.Instance.CurrentUser.tutorialStatus == Models.Entities.User.TutorialStatus.Home2){
                return true;
            }

            return false;
        }

        /// <summary>
        /// チュートリアルの開始
        /// </summary>
        public void StartTutorial()
        {
            // AddTo disposes the subscription when this component is destroyed, which stops the
            // coroutine.
            Observable.FromCoroutine(FinishTutorial).Subscribe().AddTo(this);
        }

        /// <summary>
        /// チュートリアルの終了
        /// </summary>
        private IEnumerator FinishTutorial()
        {
            if(UserDataManager.Instance.CurrentUser.tutorialStatus == Models.Entities.User.TutorialStatus.BattleResult1){
                UserDataManager.Instance.UpdateTutorialStatus(Models.Entities.User.TutorialStatus.Quest2);
            }

            // This step runs for both statuses. The KPI track is sent only when MarkStatus returns
            // true.
            var tutorialReportStatusDao = new TutorialReportStatusDao();
            if(tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.SecondBattleEnded)){
                KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.SecondBattleEnded.ToString());
            }

            // Waits one frame before the scene load.
            yield return null;
            SceneManager.Instance.Load(SceneNames.GameStart);
        }
    }
}
