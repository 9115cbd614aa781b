/*
 * Runs the third battle tutorial as a chain of explanation stories after the battle starts, with
 * no scripted battle data. OnBattleStartAfter queues one sequential story playback. After each
 * story, the callback advances the step field, opens or closes tap overlays over the four player
 * element objects, each enemy life gauge and the element deadlock object, and returns the next
 * story name. When the callback returns no name, End reports the stage, frees input and tells the
 * listeners that the stage is over.
 */
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Models.Entities.User;
using Selririx.Moefan.Utils;
using UnityEngine;
using TutorialStatus = Selririx.Moefan.Models.Entities.User.TutorialStatus;

namespace Selririx.Moefan.Controllers.Tutorial.Battle
{
    public class Battle3TutorialStrategy : BattleTutorialStrategy
    {
        public GameObject player1ElementObject;
        public GameObject player2ElementObject;
        public GameObject player3ElementObject;
        public GameObject player4ElementObject;
        /// <summary>
        /// This object is highlighted with the dark backdrop from the end of Explain1 until the end
        /// of Explain3, one story longer than the element overlays.
        /// </summary>
        public GameObject elementDeadlockObject;

        /// <summary>
        /// The step field holds the story that just finished. It is read and advanced only inside
        /// the sequential story callback.
        /// </summary>
        private Step step;

        public override TutorialStatus GetCurrentTutorialStage()
        {
            return TutorialStatus.Battle3;
        }

        public override Option<QuestTransaction> GetTutorialBattleScript()
        {
            // Overrides the base JSON load, so this stage supplies no scripted quest transaction.
            return new None<QuestTransaction>();
        }

        public override void OnBattleStartAfter()
        {
            step = Step.Explain1;

            // The overlay handles are locals captured by the callback closure. A later step closes
            // what an earlier step opened, so the steps must run in enum order.
            LimitedTapOverlayController player1Overlay = null;
            LimitedTapOverlayController player2Overlay = null;
            LimitedTapOverlayController player3Overlay = null;
            LimitedTapOverlayController player4Overlay = null;
            List<LimitedTapOverlayController> enemyOverlayList = new List<LimitedTapOverlayController>();
            LimitedTapOverlayController elementDeadlockOverlay = null;

            Exec(delegate {
                // The story name comes from the enum name, so this stage's JSON folder needs
                // assets named Explain1 to Explain4.
                return OpenSequentialStoryPlayer (Step.Explain1.ToString(), () => {
                    // Example: after Explain1 plays, step is Explain1, so the overlays open and
                    // Explain2 plays next. After Explain4, step becomes End, and the returned None
                    // stops the sequence, which then runs End.
                    switch(step){
                    case Step.Explain1:
                        step = Step.Explain2;
                        elementDeadlockOverlay = OverlayObject(elementDeadlockObject);
                        player1Overlay = OverlayObject(player1ElementObject, false);
                        player2Overlay = OverlayObject(player2ElementObject, false);
                        player3Overlay = OverlayObject(player3ElementObject, false);
                        player4Overlay = OverlayObject(player4ElementObject, false);
                        // Enemy gauges are found by tag at this moment, so only gauges present
                        // when Explain1 ends get overlays.
                        var enemyMonsterElements = GetEnemyMonsterElements();
                        enemyOverlayList = new List<LimitedTapOverlayController>();
                        foreach(var enemyMonsterElementObject in enemyMonsterElements){
                            enemyOverlayList.Add(OverlayObject(enemyMonsterElementObject, false));
                        }
                        return new Some<string>(Step.Explain2.ToString());
                    case Step.Explain2:
                        step = Step.Explain3;
                        // Closes the element highlights but keeps the deadlock overlay open
                        // through Explain3.
                        player1Overlay.Close();
                        player2Overlay.Close();
                        player3Overlay.Close();
                        player4Overlay.Close();
                        enemyOverlayList.ForEach(l => {
                            l.Close();
                        });
                        return new Some<string>(Step.Explain3.ToString());
                    case Step.Explain3:
                        step = Step.Explain4;
                        elementDeadlockOverlay.Close();
                        return new Some<string>(Step.Explain4.ToString());
                    case Step.Explain4:
                        step = Step.End;
                        return new None<string>();
                    }
                    // Reached only if the callback runs with step already at End. It also ends the
                    // sequence.
                    return new None<string>();
                }, () => End());
            });
        }

        /// <summary>
        /// Runs as the play-ended effect. It marks ThirdBattleEnded and sends the KPI track only
        /// when MarkStatus returns true, then fires free play before the stage-ended notification.
        /// </summary>
        private IEnumerator End()
        {
            var tutorialReportStatusDao = new TutorialReportStatusDao();
            if(tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.ThirdBattleEnded)){
                KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.ThirdBattleEnded.ToString());
            }

            OnFreePlay();
            MarkTutorialStageEnd();
            // This single yield makes the method a coroutine that the effect queue can run.
            yield return null;
        }

        private GameObject[] GetEnemyMonsterElements()
        {
            return GameObject.FindGameObjectsWithTag("EnemyMonsterLifeGauge");
        }

        private enum Step : int
        {
            Explain1,
            Explain2 = 10,
            Explain3 = 20,
            Explain4 = 30,
            End = 40
        }
    }
}
