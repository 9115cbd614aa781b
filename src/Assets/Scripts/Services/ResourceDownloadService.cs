/*
 * Keeps downloaded resource archives in step with the server's list. VersionCheck turns the list
 * into a plan containing only resources whose kept archive is missing or whose digest differs from
 * the listed hash. ProcessDownload then works through that plan in a coroutine: it downloads
 * archives, unzips them into per-kind folders, and persists the shrinking plan after each task.
 * MarkFinish records the version and drops the plan, while Repair wipes everything so that the
 * next check fetches all resources.
 */
namespace Selririx.Moefan.Services
{
    using Selririx.Framework;
    using Selririx.Moefan.Data;
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Data.Dao;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// リソース(zip)のバージョン確認・ダウンロード・インストール
    /// ダウンロードしたzipは Archives/種別/ファイル名 に残し、そのMD5がhashと違うものだけを取り直す
    /// インストールは種別ディレクトリへの解凍(zip内は「id/ファイル」)
    /// </summary>
    public class ResourceDownloadService
    {
        // FileStorageManagerからの相対パス
        public static readonly string RootDirectory = "Resource";

        // リソース内の個々のファイル(*_cmp.*)のzipパスワード
        public static readonly string CompressPassword = "moefan-resource";

        private static readonly string ArchiveDirectory = RootDirectory + "/Archives";

        public static string CategoryDirectoryPath(DownloadResource.Kind kind)
        {
            // The kind enum's name is used as the folder name, so for id 12 DirectoryPath gives
            // Resource/<kind>/12.
            return RootDirectory + "/" + kind;
        }

        public static string DirectoryPath(DownloadResource.Kind kind, long id)
        {
            return CategoryDirectoryPath(kind) + "/" + id;
        }

        ResourceDownloadPlanDao resourceDownloadPlanDao;
        AccountDao accountDao;
        DateFinishResultDao dateFinishResultDao;

        public ResourceDownloadService(ResourceDownloadPlanDao resourceDownloadPlanDao, AccountDao accountDao, DateFinishResultDao dateFinishResultDao)
        {
            this.resourceDownloadPlanDao = resourceDownloadPlanDao;
            this.accountDao = accountDao;
            this.dateFinishResultDao = dateFinishResultDao;
        }

        public Option<ResourceDownloadPlan> FindPlan()
        {
            return resourceDownloadPlanDao.Load();
        }

        public void RegisterNewPlan(ResourceDownloadPlan plan)
        {
            resourceDownloadPlanDao.Save(plan);
        }

        /// <summary>
        /// ダウンロード完了: バージョンを記録して計画を消す
        /// </summary>
        public void MarkFinish(long latestVersion)
        {
            var account = accountDao.LoadOrException();
            // Recording the version marks the download as complete, and Repair resets it to 0.
            account.resourceVersion = latestVersion;
            accountDao.Save(account);
            resourceDownloadPlanDao.Delete();
        }

        /// <summary>
        /// 最新のリソース一覧を取得し、取り直すものの計画を返す
        /// </summary>
        public void VersionCheck(Action<ResourceDownloadPlan> onSuccess, MonoBehaviour behaviour)
        {
            var request = new DownloadResourceInfoApiRequest();
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<DownloadResourceInfoApiData>(res =>
            {
                var data = res.GetApiResponse().Data;
                // Only resources that are not installed become tasks. This decision compares
                // archive digests, not versions.
                var resources = data.entry.Filter(r => !IsInstalled(r));
                var plan = new ResourceDownloadPlan(data.latestVersion, resources);
                // When there is nothing to fetch, the version is recorded at once, but onSuccess
                // still receives the empty plan.
                if (plan.tasks.Count == 0)
                {
                    MarkFinish(data.latestVersion);
                }
                onSuccess(plan);
            });
            request.Send();
        }

        /// <summary>
        /// 計画のタスクを順に実行する。1つ終わるごとに計画を保存するので、中断しても続きから再開できる
        /// </summary>
        public void ProcessDownload(Action onSuccess, Action<ResourceDownloadPlan, ResourceDownloadTask> onNextTask, Action onFailure, ResourceDownloadPlan plan, MonoBehaviour behaviour)
        {
            behaviour.StartCoroutine(ProcessDownloadCoroutine(onSuccess, onNextTask, onFailure, plan));
        }

        private IEnumerator ProcessDownloadCoroutine(Action onSuccess, Action<ResourceDownloadPlan, ResourceDownloadTask> onNextTask, Action onFailure, ResourceDownloadPlan plan)
        {
            var storage = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance;
            // The loop always takes the first task, and plan.Complete removes it, so the loop ends
            // once the list is empty. A plan that starts empty goes straight to onSuccess.
            while (plan.tasks.Count > 0)
            {
                var task = plan.tasks[0];
                var kind = task.resource.GetKind();
                var archivePath = ArchivePath(task.resource);

                switch (task.kind)
                {
                    case ResourceDownloadTask.Kind.Download:
                        var handler = new DownloadHandler();
                        var request = new DownloadResourceFileApiRequest(plan.latestVersion, kind, task.resource.file);
                        request.ApiRequestHandler = handler;
                        request.Send();
                        // The coroutine is suspended frame by frame until the handler reports
                        // either outcome.
                        yield return new WaitUntil(() => handler.finished);
                        // On failure the task stays first in the plan that was last saved, so a
                        // later run starts with it again, and onSuccess is not called.
                        if (!handler.succeeded)
                        {
                            onFailure();
                            yield break;
                        }
                        // The kind's archive folder is created before the first archive of that
                        // kind is written into it.
                        storage.CreateDirectory(ArchiveDirectory + "/" + kind);
                        storage.Save(archivePath, request.GetApiResponse().Data);
                        break;

                    case ResourceDownloadTask.Kind.Install:
                        storage.CreateDirectory(CategoryDirectoryPath(kind));
                        // Since the zip holds id/file entries, unpacking into the kind's folder
                        // puts files under DirectoryPath(kind, id).
                        storage.UnzipSave(archivePath, CategoryDirectoryPath(kind));
                        break;
                }

                // Each finished task is removed and the plan persisted before the next task
                // starts. onNextTask is skipped after the last task.
                plan.Complete(task);
                RegisterNewPlan(plan);
                if (plan.tasks.Count > 0)
                {
                    onNextTask(plan, plan.tasks[0]);
                }
            }

            onSuccess();
        }

        /// <summary>
        /// 保存したリソースをすべて削除し、次回すべて取り直す
        /// </summary>
        public void Repair(Action onFinish)
        {
            // This deletes the whole Resource tree, archives included, so afterwards IsInstalled
            // is false for every resource.
            ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.DeleteDirectory(RootDirectory, true);
            resourceDownloadPlanDao.Delete();
            // Unlike MarkFinish, this step tolerates a missing account and resets the version to 0
            // only when one is stored.
            var account = accountDao.Load();
            if (account.IsDefined())
            {
                account.Get().resourceVersion = 0;
                accountDao.Save(account.Get());
            }
            onFinish();
        }

        private bool IsInstalled(DownloadResource resource)
        {
            var storage = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance;
            var path = ArchivePath(resource);
            // Whether a resource is installed is judged by the kept archive alone, not by the
            // unpacked folder.
            return storage.Exists(path) && storage.GetDigest(path) == resource.hash;
        }

        private static string ArchivePath(DownloadResource resource)
        {
            return ArchiveDirectory + "/" + resource.kind + "/" + resource.file;
        }

        // リソースファイル1つのダウンロード結果を待つハンドラ(失敗は呼び出し元のポップアップで知らせる)
        private class DownloadHandler : ApiRequestHandler<byte[]>
        {
            /// <summary>
            /// The coroutine's WaitUntil polls these flags. finished is set on both outcomes, but
            /// succeeded is set only in OnSuccess.
            /// </summary>
            public bool finished;
            public bool succeeded;

            public void OnSendBefore()
            {
            }

            public void OnSuccess(ApiRequest<byte[]> req)
            {
                succeeded = true;
                finished = true;
            }

            public void OnFailure(ApiRequest<byte[]> request)
            {
                // succeeded stays false here, which the coroutine reads as failure.
                finished = true;
            }

            public void OnProgress(ApiRequest<byte[]> req, int downloaded, int downloadLength)
            {
            }
        }
    }
}
