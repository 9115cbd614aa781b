/*
 * Wraps the server calls for an unfinished quest and mirrors each reply into local storage. The
 * stored transaction is saved when the server reports one or accepts a continue, and it is deleted
 * on not_found, after a finish or after an abandon. Continue, Finish and Abandon send the
 * transaction id they are given. Finish also writes the returned user, monsters, quests, areas and
 * keys. In every success path, local data is updated before the caller's callback runs.
 */
namespace Selririx.Moefan.Services
{
    using Selririx.Framework;
    using Selririx.Moefan.Data;
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Data.Dao;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Battle;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// クエストのトランザクション(未完了の確認・コンティニュー・終了・撤退)
    /// </summary>
    public class QuestTransactionService
    {
        /// <summary>
        /// This is the local copy of the open transaction, which the other methods save or delete
        /// after server replies.
        /// </summary>
        QuestTransactionDao questTransactionDao;
        QuestStartRequestDao questStartRequestDao;
        QuestDao questDao;
        AreaDao areaDao;
        UserMonsterDao userMonsterDao;
        UserAreaKeyDao userAreaKeyDao;
        ConfigurationDao configurationDao;
        PresentReceiveService presentReceiveService;

        public QuestTransactionService(QuestTransactionDao questTransactionDao, QuestStartRequestDao questStartRequestDao, QuestDao questDao, AreaDao areaDao,
            UserMonsterDao userMonsterDao, UserAreaKeyDao userAreaKeyDao, ConfigurationDao configurationDao, PresentReceiveService presentReceiveService)
        {
            this.questTransactionDao = questTransactionDao;
            this.questStartRequestDao = questStartRequestDao;
            this.questDao = questDao;
            this.areaDao = areaDao;
            this.userMonsterDao = userMonsterDao;
            this.userAreaKeyDao = userAreaKeyDao;
            this.configurationDao = configurationDao;
            this.presentReceiveService = presentReceiveService;
        }

        /// <summary>
        /// サーバーに終わっていないクエストがあるか確認する(無ければ not_found)
        /// </summary>
        public void CheckUncommitTransaction(Action<QuestTransaction> onExists, Action onNotExists)
        {
            var request = new QuestTransactionApiRequest();
            // A successful reply means the server still holds an unfinished quest, so it is stored
            // before onExists runs.
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestTransaction>>(res =>
            {
                var transaction = res.GetApiResponse().Data.entry;
                questTransactionDao.Save(transaction);
                onExists(transaction);
            }, res =>
            {
                // The return value goes back to the handler: false for not_found and true for any
                // other error. For those other errors, neither onExists nor onNotExists is called.
                if (res.GetApiResponse().Error == "not_found")
                {
                    questTransactionDao.Delete();
                    onNotExists();
                    return false;
                }
                return true;
            });
            request.Send();
        }

        /// <summary>
        /// コンティニューできるだけの魔鉱石があるか
        /// </summary>
        public bool CanContinue()
        {
            var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
            // An equal amount is enough: with a cost of 10 and 10 stones in the wallet, this
            // returns true.
            return user.wallet.GetTotal() >= configurationDao.LoadOrException().continueUseStone;
        }

        public void Continue(QuestTransaction transaction, Action<QuestTransaction> onSuccess)
        {
            var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;
            // The request carries the configured cost and the wallet total as the client sees it,
            // alongside the transaction id.
            var request = new QuestTransactionContinueApiRequest(transaction.id, configurationDao.LoadOrException().continueUseStone, user.wallet.GetTotal());
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestTransaction>>(res =>
            {
                var continued = res.GetApiResponse().Data.entry;
                questTransactionDao.Save(continued);
                // The reply carries the user after payment, so the cached user is renewed before
                // onSuccess.
                ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(continued.user);
                onSuccess(continued);
            });
            request.Send();
        }

        /// <summary>
        /// クエスト終了。結果のユーザー・モンスター・クエスト・エリア・鍵を保存する
        /// 同じtokenで送り直せるので、通信エラーはリトライする
        /// </summary>
        public void Finish(QuestTransaction transaction, List<long> waveLifePoints, BattleStateReport report, Action<QuestFinishResult> onSuccess)
        {
            // The token is made once per Finish call, so handler retries resend this same token,
            // while a second Finish call creates a new one.
            var token = MD5Util.digest(Guid.NewGuid().ToByteArray());
            var request = new QuestTransactionFinishApiRequest(transaction.id, token, waveLifePoints, report.SkillUsed, report.MaxSkillChained,
                report.PercentLifePointRemained, report.LifePointRecovered);
            var handler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<QuestFinishResult>>(res =>
            {
                var result = res.GetApiResponse().Data.entry;
                ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(result.afterUser);

                foreach (var userMonster in result.afterUserMonsters)
                {
                    // Deleting and then adding replaces each returned monster, and it also adds
                    // one that was not stored before.
                    userMonsterDao.DeleteById(userMonster.id);
                    userMonsterDao.Add(userMonster);
                }
                var gotUserMonsters = new List<GotUserMonster>();
                // Either reward list may be null, in which case it counts as empty.
                gotUserMonsters.AddRange(result.treasureUserMonsters ?? new List<GotUserMonster>());
                gotUserMonsters.AddRange(result.missionUserMonsters ?? new List<GotUserMonster>());
                foreach (var got in gotUserMonsters)
                {
                    // Monsters sent to the present box are not stored locally. Instead the present
                    // service is asked to update, once for each such monster.
                    if (got.isInPresentBox)
                    {
                        presentReceiveService.ReserveUpdate();
                    }
                    else
                    {
                        userMonsterDao.Add(got.monster);
                    }
                }

                var quests = new List<Quest>(result.openedQuests ?? new List<Quest>());
                // The quest just played is handled with the newly opened ones: each is replaced if
                // it is already stored and added otherwise.
                quests.Add(result.afterQuest);
                foreach (var quest in quests)
                {
                    if (questDao.FindById(quest.id).IsDefined())
                    {
                        questDao.Replace(quest);
                    }
                    else
                    {
                        questDao.Add(quest);
                    }
                }
                // Areas that are already stored are left untouched, and only unknown ones are
                // added.
                result.OpenedArea.ForEach(area =>
                {
                    if (!areaDao.FindById(area.id).IsDefined())
                    {
                        areaDao.Add(area);
                    }
                });
                // A null key list leaves the stored keys as they were.
                if (result.afterUserAreaKeys != null)
                {
                    userAreaKeyDao.Save(result.afterUserAreaKeys);
                }

                // The transaction is cleared only after everything above has been stored, and then
                // the caller is told.
                questTransactionDao.Delete(false);
                onSuccess(result);
            });
            // Only Finish turns on retry, and a resend carries the token made above.
            handler.UseRetry = true;
            request.ApiRequestHandler = handler;
            request.Send();
        }

        /// <summary>
        /// クエスト撤退
        /// </summary>
        public void Abandon(QuestTransaction transaction, Action onSuccess)
        {
            var request = new QuestTransactionAbandonApiRequest(transaction.id);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataEmpty>(res =>
            {
                // The local record is removed only once the server has accepted the abandon.
                questTransactionDao.Delete();
                onSuccess();
            });
            request.Send();
        }
    }
}
