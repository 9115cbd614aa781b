/*
 * Picks the battle tutorial stage from the current user's tutorial status on Awake and forwards
 * every battle hook to that stage's strategy. For a status other than Battle1, Battle2 or Battle3,
 * no strategy is chosen, the raycast blocker is hidden and each hook falls back to a neutral
 * answer. A chosen strategy's ended event moves the user's status to the next stage. Its free-play
 * event hides the raycast blocker.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Tutorial.Battle
{
    public class BattleTutorialController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Active while a tutorial stage runs. It is deactivated on free play or when no tutorial
        /// applies.
        /// </summary>
        public GameObject tutorialRaycastBlocker;

        public Battle1TutorialStrategy battle1TutorialStrategy;
        public Battle2TutorialStrategy battle2TutorialStrategy;
        public Battle3TutorialStrategy battle3TutorialStrategy;

        private BattleTutorialStrategy currentTutorialStrategy;

        private void Awake()
        {
            // The status is read once at Awake, so a later status change in this scene does not
            // switch the strategy.
            switch(UserDataManager.Instance.CurrentUser.tutorialStatus){
            case Models.Entities.User.TutorialStatus.Battle1:
                currentTutorialStrategy = battle1TutorialStrategy;
                break;
            case Models.Entities.User.TutorialStatus.Battle2:
                currentTutorialStrategy = battle2TutorialStrategy;
                break;
            case Models.Entities.User.TutorialStatus.Battle3:
                currentTutorialStrategy = battle3TutorialStrategy;
                break;
            }

            // Listeners are added only to the chosen strategy, so the other stage strategies never
            // call back here.
            if(currentTutorialStrategy != null){
                tutorialRaycastBlocker.SetActive(true);
                currentTutorialStrategy.AddOnTutorialEndedListener(OnCurrentTutorialEnded);
                currentTutorialStrategy.AddOnFreePlayListener(OnFreePlay);
            }else{
                tutorialRaycastBlocker.SetActive(false);
            }
        }

        public bool IsTutorial()
        {
            return currentTutorialStrategy != null;
        }

        /// <summary>
        /// Maps a finished stage to the next status: Battle1 to Date1, Battle2 to BattleResult1,
        /// Battle3 to Home2. Any other stage leaves the status unchanged.
        /// </summary>
        private void OnCurrentTutorialEnded(Models.Entities.User.TutorialStatus stage)
        {
            switch(stage)
            {
            case Models.Entities.User.TutorialStatus.Battle1:
                UserDataManager.Instance.UpdateTutorialStatus(Models.Entities.User.TutorialStatus.Date1);
                break;
            case Models.Entities.User.TutorialStatus.Battle2:
                UserDataManager.Instance.UpdateTutorialStatus(Models.Entities.User.TutorialStatus.BattleResult1);
                break;
            case Models.Entities.User.TutorialStatus.Battle3:
                UserDataManager.Instance.UpdateTutorialStatus(Models.Entities.User.TutorialStatus.Home2);
                break;
            }
        }

        private void OnFreePlay()
        {
            tutorialRaycastBlocker.SetActive(false);
        }

        /// <summary>
        /// Without a tutorial the boss encounter effect stays on, the same as the base strategy
        /// default.
        /// </summary>
        public bool UseBossEncounterEffect()
        {
            if(currentTutorialStrategy != null){
                return currentTutorialStrategy.UseBossEncounterEffect();
            }
            return true;
        }

        /// <summary>
        /// None means no tutorial script. A running strategy may also return None, as the third
        /// stage does.
        /// </summary>
        public Option<QuestTransaction> GetTutorialBattleScript()
        {
            if(currentTutorialStrategy != null){
                return currentTutorialStrategy.GetTutorialBattleScript();
            }
            return new None<QuestTransaction>();
        }

        public Option<QuestFinishResult> GetQuestFinishResult()
        {
            if(currentTutorialStrategy != null){
                return currentTutorialStrategy.GetQuestFinishResult();
            }
            return new None<QuestFinishResult>();
        }

        public void OnBattleStartBefore()
        {
            if(currentTutorialStrategy != null){
                currentTutorialStrategy.OnBattleStartBefore();
            }
        }

        public void OnBattleStartAfter()
        {
            if(currentTutorialStrategy != null){
                currentTutorialStrategy.OnBattleStartAfter();
            }
        }

        public void OnActionBefore(ActionResult actionResult)
        {
            if(currentTutorialStrategy != null){
                currentTutorialStrategy.OnActionBefore(actionResult);
            }
        }

        public void OnActionAfter(ActionResult actionResult)
        {
            if(currentTutorialStrategy != null){
                currentTutorialStrategy.OnActionAfter(actionResult);
            }
        }

        public void OnStartClearEffect()
        {
            if(currentTutorialStrategy != null){
                currentTutorialStrategy.OnStartClearEffect();
            }
        }

        public void OnFinishedClearEffect()
        {
            if(currentTutorialStrategy != null){
                currentTutorialStrategy.OnFinishedClearEffect();
            }
        }
    }
}
