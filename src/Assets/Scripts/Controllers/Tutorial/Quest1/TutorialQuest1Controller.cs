/*
 * Runs the first quest tutorial: a talk, a limited tap on the tutorial area button, then a limited
 * tap on the tutorial quest button, whose close starts the battle from this class. GoToBattle
 * picks up to two Normal monsters and sends a quest start request. On success it stores the new
 * transaction, records the played quest, saves a team of those monsters and ends the step at
 * Battle2.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using Selririx.Moefan.Controllers.Quest;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Tutorial.Quest1
{
    public class TutorialQuest1Controller : TutorialSimpleController
    {
        QuestTopController questTopController;

        public void StartTutorial(QuestTopController questTopController) {
            this.questTopController = questTopController;
            // Naviko display is switched off for the whole tutorial, and this class never turns it
            // back on.
            this.questTopController.SetDisplayNaviko(false);

            Observable.FromCoroutine(() => StartTalk("Quest1/tutorial_quest1_01")).
                SelectMany(StartLimitedTapLazily(() => this.questTopController.GetTutorialQuest1AreaButton().gameObject,
                                                 () => this.questTopController.GetTutorialQuest1AreaButton())).
                SelectMany(StartLimitedTapLazily(() => this.questTopController.GetTutorialQuest1QuestButton().gameObject,
                                                 () => this.questTopController.GetTutorialQuest1QuestButton(),
                                                 c => {
                                                     c.ShowArrowPosition = ArrowPosition.Bottom;
                                                     // The quest button's own click is not run; instead
                                                     // onClose calls GoToBattle, so the quest is started
                                                     // through this class.
                                                     c.CanInvokeOriginalButtonClick = false;
                                                     c.onClose += () => {
                                                         GoToBattle();
                                                     };
                                                 })).
                Subscribe(_ => { }).AddTo(this);
        }

        void GoToBattle() {
            var playedQuestDao = new PlayedQuestDao();
            var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
            var userMonsterDao = new UserMonsterDao();
            var monsterIds = new List<long>();
            userMonsterDao.Load().
                Each(userMonsters => {
                    // Keeps only Normal category monsters in load order and takes at most two;
                    // with a single Normal monster the list holds one id.
                    monsterIds = userMonsters.Filter(userMonster => userMonster.monster.GetCategory() == Monster.Category.Normal).
                        Take(2).ToList().Map(monster => StructUtil.Wrap(monster.id));
                });

            // Area and quest are read from the cell controllers on the same tutorial buttons the
            // user tapped.
            var area = questTopController.GetTutorialQuest1AreaButton().gameObject.GetComponent<Controllers.Quest.AreaCellController>().area;
            var quest = questTopController.GetTutorialQuest1QuestButton().gameObject.GetComponent<QuestCellController>().quest;

            // The wallet total is sent along with the quest id and the chosen monster ids; the
            // last argument is an empty option.
            var apiRequest = new QuestTransactionStartApiRequest(quest.id, user.wallet.GetTotal(), monsterIds, new None<long>());
            apiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestTransaction>>(
                success => {
                    playedQuestDao.Add(area.id, quest.id);

                    var questTransactionDao = new QuestTransactionDao();
                    // Any stored transaction is deleted before the new one is saved, so the dao
                    // keeps only one; the same object also goes into memory storage.
                    questTransactionDao.Delete();

                    var questTransaction = success.GetApiResponse().Data.entry;
                    questTransactionDao.Save(questTransaction);
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.QuestTransaction, questTransaction);

                    Debug.Log("!!!!Transaction Start!!!!::::: " + questTransaction.id);

                    // The user data returned inside the transaction replaces the current user.
                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(questTransaction.user);

                    //編成保存
                    var teamOrganizationDao = new TeamOrgnaizationDao();
                    var teamOrganizationDetails = new List<TeamOrganizationDetail>();
                    // Priority is the index in monsterIds: with ids [a, b], a gets priority 0 and
                    // b gets priority 1.
                    for (var i = 0; i < monsterIds.Count; i++) {
                        var detail = new TeamOrganizationDetail();
                        detail.userMonsterId = monsterIds[i];
                        detail.priority = i;
                        teamOrganizationDetails.Add(detail);
                    }
                    // The team is saved under the area id and quest level before GoEnd moves on to
                    // Battle2 and the game start scene.
                    teamOrganizationDao.Save(area.id, quest.level, teamOrganizationDetails);
                    GoEnd(User.TutorialStatus.Battle2, SceneNames.GameStart);
                }, null, null);
            apiRequest.Send();
        }
    }
}
