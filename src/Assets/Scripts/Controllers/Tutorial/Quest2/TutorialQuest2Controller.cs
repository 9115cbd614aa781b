/*
 * Runs the second quest tutorial. It waits for the tutorial area button and clicks it in code,
 * then talks and limits taps to the quest button. When that tap's overlay closes, it sets the
 * tutorial status to TeamOrganization1. Each step starts only after the previous one ends.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Quest;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Tutorial.Quest2
{
    public class TutorialQuest2Controller : TutorialSimpleController
    {
        QuestTopController questTopController;

        public void StartTutorial(QuestTopController questTopController) {
            this.questTopController = questTopController;
            this.questTopController.SetDisplayNaviko(false);

            Observable.FromCoroutine(() => StartTapAreaButton()).
                SelectMany(StartTalk("Quest2/tutorial_quest2_01")).
                SelectMany(StartLimitedTapLazily(() => this.questTopController.GetTutorialQuest1QuestButton().gameObject,
                                                 () => this.questTopController.GetTutorialQuest1QuestButton(),
                                                 c => {
                                                     c.ShowArrowPosition = ArrowPosition.Bottom;
                                                     c.onClose += () => {
                                                         ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.
                                                         UpdateTutorialStatus(User.TutorialStatus.TeamOrganization1);
                                                     };
                                                 })).
                Subscribe(_ => { }).AddTo(this);
        }

        /// <summary>
        /// Polls at each frame end until the area button option has a value, then invokes its
        /// onClick directly, so the user never taps the area; there is no timeout.
        /// </summary>
        IEnumerator StartTapAreaButton() {
            Option<Button> button;
            while (true) {
                button = questTopController.GetTutorialQuest2AreaButtonOption();
                if (button.IsDefined()) break;
                yield return new WaitForEndOfFrame();
            }
            button.Get().onClick.Invoke();
        }
    }
}
