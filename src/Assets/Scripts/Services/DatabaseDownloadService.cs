/*
 * Refreshes the client's locally stored game data by running a fixed sequence of download steps
 * one at a time. Each step is wrapped in a DownloadProcess and queued on a DownloadProcessor. A
 * step starts its own service call or API request and reports back through the process's OnSuccess
 * or OnFailure. The processor uses that report to move to the next step or stop. The load
 * indicator stays up for the whole run and is hidden when the run ends either way, and the
 * caller's callback runs only after every step has succeeded.
 */
namespace Selririx.Moefan.Services
{
    using Selririx.Framework;
    using Selririx.Moefan.Data.Dao;
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Data;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Controllers.Battle;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Managers.Battle;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class DatabaseDownloadService
    {
        MonsterParameterDao monsterParameterDao;
        MonsterRecipeDao monsterRecipeDao;
        UserMonsterDao userMonsterDao;
        AlbumInfoDao albumInfoDao;
        AlbumMonsterDao albumMonsterDao;
        PresentReceiveService presentRecieveService;
        QuestService questService;
        FriendService friendService;
        BannerDownloadService bannerDownloadService;
        ConfigurationDao configurationDao;

        public DatabaseDownloadService(MonsterParameterDao monsterParameterDao, MonsterRecipeDao monsterRecipeDao, UserMonsterDao userMonsterDao,
            AlbumInfoDao albumInfoDao, AlbumMonsterDao albumMonsterDao, PresentReceiveService presentRecieveService, QuestService questService,
            FriendService friendService, BannerDownloadService bannerDownloadService, ConfigurationDao configurationDao)
        {
            this.monsterParameterDao = monsterParameterDao;
            this.monsterRecipeDao = monsterRecipeDao;
            this.userMonsterDao = userMonsterDao;
            this.albumInfoDao = albumInfoDao;
            this.albumMonsterDao = albumMonsterDao;
            this.presentRecieveService = presentRecieveService;
            this.questService = questService;
            this.friendService = friendService;
            this.bannerDownloadService = bannerDownloadService;
            this.configurationDao = configurationDao;
        }

        /// <summary>
        /// リセット情報更新時に、全データの同期処理
        /// </summary>
        public void ProcessDownload(Action onSuccess)
        {
            DownloadProcessor downloadProcessor = new DownloadProcessor(onSuccess);

            // 権利情報更新
            downloadProcessor.Append(new DownloadProcess((p) =>
            {
                // Only reserves an update on the present service and reports success straight
                // away, so the chain moves on synchronously without waiting for a request.
                this.presentRecieveService.ReserveUpdate();
                p.OnSuccess();
            }));

            // configuration情報(古くなっていたら更新)
            downloadProcessor.Append(new DownloadProcess((p) =>
            {
                ConfigurationsApiInfoRequest request = new ConfigurationsApiInfoRequest();
                // Every API step follows this pattern. The success handler saves the response
                // entry and then calls p.OnSuccess, and the error handler calls p.OnFailure, which
                // ends the whole chain.
                request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<Configuration>>((res) =>
                {
                    var data = res.GetApiResponse().Data;
                    configurationDao.Save(data.entry);
                    p.OnSuccess();
                }, (res) =>
                {
                    p.OnFailure();
                    return true;
                });
                request.Send();
            }));

            // クエスト情報(古くなっていたら更新)
            downloadProcessor.Append(new DownloadProcess((p) =>
            {
                // The trailing false is passed on to the service unchanged; this step only relays
                // the service's success and failure callbacks to the chain.
                questService.UpdateData(() =>
                {
                    p.OnSuccess();
                }, () =>
                {
                    p.OnFailure();
                }, false);
            }));

            //図鑑データ更新
            downloadProcessor.Append(new DownloadProcess((p) =>
            {
                AlbumApiRequest request = new AlbumApiRequest();
                request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<Album>>((res) =>
                {
                    var data = res.GetApiResponse().Data.entry;
                    // Album info and album monsters are both saved before OnSuccess, so the next
                    // step starts with both already stored.
                    albumInfoDao.Save(data.albumInfo);
                    albumMonsterDao.Save(data.albumMonsters);
                    p.OnSuccess();
                }, (res) =>
                {
                    p.OnFailure();
                    return true;
                });
                request.Send();
            }));


            // マシーン情報取得
            downloadProcessor.Append(new DownloadProcess((p) =>
            {
                MonsterRecipeListApiRequest request = new MonsterRecipeListApiRequest();
                request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<MonsterRecipe>>((res) =>
                {
                    var data = res.GetApiResponse().Data;
                    monsterRecipeDao.Save(data.entry);
                    p.OnSuccess();
                }, (res) =>
                {
                    p.OnFailure();
                    return true;
                });
                request.Send();
            }));

            // ユーザーマシーン最新情報取得
            downloadProcessor.Append(new DownloadProcess((p) =>
            {
                UserMonsterListApiRequest request = new UserMonsterListApiRequest();
                request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserMonster>>((res) =>
                {
                    var data = res.GetApiResponse().Data;
                    userMonsterDao.Save(data.entry);
                    p.OnSuccess();
                }, (res) =>
                {
                    p.OnFailure();
                    return true;
                });
                request.Send();
            }));

            // モンスタパラメーター最新情報取得
            downloadProcessor.Append(new DownloadProcess((p) =>
            {
                MonsterParameterApiRequest request = new MonsterParameterApiRequest();
                request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<MonsterParameter>>((res) =>
                {
                    var data = res.GetApiResponse().Data;
                    monsterParameterDao.Save(data.entry);
                    p.OnSuccess();
                }, (res) =>
                {
                    p.OnFailure();
                    return true;
                });
                request.Send();
            }));
            // ユーザー情報
            downloadProcessor.Append(new DownloadProcess((p) =>
            {
                UserInfoApiRequest request = new UserInfoApiRequest();
                request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<User>>((res) =>
                {
                    var data = res.GetApiResponse().Data;
                    // User data is renewed on the shared UserDataManager instance rather than
                    // through a DAO.
                    UserDataManager.Instance.Renew(data.entry);
                    p.OnSuccess();
                }, (res) =>
                {
                    p.OnFailure();
                    return true;
                });
                request.Send();
            }));

            // バナー情報
            downloadProcessor.Append(new DownloadProcess((p) =>
            {
                bannerDownloadService.UpdateData(() =>
                {
                    p.OnSuccess();
                }, () =>
                {
                    p.OnFailure();
                }, false);
            }));
            // 申請フレンド情報
            downloadProcessor.Append(new DownloadProcess((p) =>
            {
                friendService.UpdateRecievedPetition(() =>
                {
                    p.OnSuccess();
                }, () =>
                {
                    p.OnFailure();
                }, false);
            }));


            // Nothing runs until Start. The processor needs at least one queued step, because
            // ProcessCurrent indexes the list directly.
            downloadProcessor.Start();
        }

        /// <summary>
        /// Runs queued steps in order of position and keeps the current position in index. The
        /// chain advances only from inside a step's success callback.
        /// </summary>
        private class DownloadProcessor
        {
            private List<DownloadProcess> processes; // ダウンロードプロセスのリストで、順番にDLしていく
            private int index;
            private Action onSuccess; // ダウンロード成功したらセットされた処理を実行

            public DownloadProcessor(Action onSuccess)
            {
                this.index = 0;
                this.processes = new List<DownloadProcess>();
                this.onSuccess = onSuccess;
            }

            public void Append(DownloadProcess process)
            {
                this.processes.Add(process);
            }

            /// <summary>
            /// The callbacks are assigned before DoProcess, so a step that reports synchronously,
            /// like the first one, already finds them set. On success the index moves on and the
            /// next step starts from inside the callback; after the last step, Success is called.
            /// Example with 10 steps: success of the step at index 9 raises index to 10, which is
            /// not less than the count, so Success runs.
            /// </summary>
            public void ProcessCurrent()
            {
                DownloadProcess downloadProcess = this.processes[this.index];
                downloadProcess.onSuccess = () =>
                {
                    this.index++;
                    if (this.processes.Count > this.index)
                    {
                        ProcessCurrent();
                    }
                    else
                    {
                        this.Success();
                    }
                };
                // A failure stops the chain. The index does not advance, no later step starts, and
                // the caller's onSuccess is never invoked.
                downloadProcess.onFailure = () =>
                {
                    this.Failure();
                };
                downloadProcess.DoProcess();
            }

            public void Start()
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                this.ProcessCurrent();
            }

            public void Success()
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
                this.onSuccess();
            }

            /// <summary>
            /// Only hides the indicator; no callback tells the caller that the download stopped.
            /// </summary>
            public void Failure()
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            }
        }

        /// <summary>
        /// Wraps the work of one step. The processor sets onSuccess and onFailure before DoProcess,
        /// and the step's code calls OnSuccess or OnFailure on the instance it receives.
        /// </summary>
        private class DownloadProcess
        {
            public Action onSuccess;
            public Action onFailure;

            private Action<DownloadProcess> process;

            public DownloadProcess(Action<DownloadProcess> process)
            {
                this.process = process;
            }

            public void OnSuccess()
            {
                this.onSuccess();
            }

            public void OnFailure()
            {
                this.onFailure();
            }

            public void DoProcess()
            {
                // Passes itself to the step, so the step's request handlers can report completion
                // later through this instance.
                this.process(this);
            }
        }
    }
}
