/*
 * Keeps banner metadata and images in step with the server. UpdateData fetches the banner list
 * into the DAO, and the query methods return banners that are currently open, by category. Images
 * are stored as files named by id and hash under a banner directory. DownloadResources fetches
 * them one at a time as a coroutine, PurgeBannerResources deletes files no longer referenced, and
 * Repair removes the whole directory.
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
    using Selririx.Moefan.Utils.Images;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UniLinq;
    using UnityEngine;

    /// <summary>
    /// バナー情報の更新と、バナー画像のダウンロード・読み込み
    /// 画像は (id, hash) ごとに保存し、hashが変われば取り直す
    /// </summary>
    public class BannerDownloadService
    {
        private static readonly string BannerDirectory = ResourceDownloadService.RootDirectory + "/Banners";

        BannerDao bannerDao;

        public BannerDownloadService(BannerDao bannerDao)
        {
            this.bannerDao = bannerDao;
        }

        /// <summary>
        /// バナー情報を取得して保存
        /// </summary>
        public void UpdateData(Action onSuccess, Action onFailure, bool needIndicator)
        {
            var request = new BannerApiRequest();
            Action<ApiRequest<ApiDataList<Banner>>> success = res =>
            {
                bannerDao.Save(res.GetApiResponse().Data.entry);
                onSuccess();
            };
            Func<ApiRequest<ApiDataList<Banner>>, bool> badRequest = res =>
            {
                onFailure();
                return true;
            };
            // needIndicator only chooses the handler type; the success and failure callbacks are
            // the same in both cases.
            request.ApiRequestHandler = needIndicator
                ? new ApiRequestHandlerWithLoadingIndicator<ApiDataList<Banner>>(success, badRequest)
                : new ApiRequestHandlerBasic<ApiDataList<Banner>>(success, badRequest);
            request.Send();
        }

        public List<Banner> SelectDataAll()
        {
            return bannerDao.SelectAll();
        }

        /// <summary>
        /// 公開中のバナー(優先度順)
        /// </summary>
        public List<Banner> FindOpenedListByCategory(Banner.Category category)
        {
            // Whether a banner is open is judged against the device's local clock at call time,
            // and the highest priority comes first.
            return bannerDao.FindOpenedByCategory(DateTime.Now, category).OrderByDescending(banner => banner.priority).ToList();
        }

        public Banner FindOpenedByCategory(Banner.Category category)
        {
            var banners = FindOpenedListByCategory(category);
            // Returns null when no banner is open in the category.
            return banners.Count > 0 ? banners[0] : null;
        }

        public bool HasResource(long id, string hash)
        {
            return ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Exists(FilePath(id, hash));
        }

        public Option<Sprite> LoadSprite(long id, string hash)
        {
            if (!HasResource(id, hash))
            {
                return new None<Sprite>();
            }
            var bytes = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.LoadBytes(FilePath(id, hash));
            return new Some<Sprite>(SpriteUtil.CreateSpriteFromPngBytes(bytes));
        }

        /// <summary>
        /// 今のバナーに無い画像を削除
        /// </summary>
        public void PurgeBannerResources(List<Banner> banners)
        {
            var storage = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance;
            // Expected file names come from the current id and hash pairs, so an image whose hash
            // has changed is deleted too. For example, if banner 5 moves from hash a to hash b,
            // 5_b.png is kept and 5_a.png is removed.
            var names = banners.Map(banner => FileName(banner.id, banner.hash));
            foreach (var file in storage.ListDirectory(BannerDirectory))
            {
                if (!names.Contains(file.Name))
                {
                    storage.Delete(BannerDirectory + "/" + file.Name);
                }
            }
        }

        /// <summary>
        /// (id, hash) の画像を順にダウンロードするコルーチン
        /// </summary>
        public IEnumerator DownloadResources(IEnumerable<UniRx.Tuple<long, string>> resources, Action<int, int> onProgress, Action onFailure, Action onSuccess, bool needIndicator)
        {
            var storage = ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance;
            if (!storage.ExistsDirectory(BannerDirectory))
            {
                storage.CreateDirectory(BannerDirectory);
            }

            // The sequence is read into a list once, so the progress total stays fixed and the
            // input is not enumerated again.
            var list = resources.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                var resource = list[i];
                // finished marks a saved download, while done marks that the handler has completed
                // with any outcome. Waiting on done and then checking finished tells success apart
                // from failure.
                var finished = false;
                var done = false;
                var request = new BannerDownloadApiRequest(resource.Item1);
                Action<ApiRequest<byte[]>> success = res =>
                {
                    storage.Save(FilePath(resource.Item1, resource.Item2), res.GetApiResponse().Data);
                    finished = true;
                };
                Action finish = () =>
                {
                    done = true;
                };
                request.ApiRequestHandler = needIndicator
                    ? new ApiRequestHandlerWithLoadingIndicator<byte[]>(success, null, finish)
                    : new ApiRequestHandlerBasic<byte[]>(success, null, null, finish);
                request.Send();

                // Downloads are sequential, so the next request is not sent until this one
                // completes.
                yield return new WaitUntil(() => done);
                if (!finished)
                {
                    if (onFailure != null)
                    {
                        onFailure();
                    }
                    // The first failure stops the loop. Files saved before it remain, and
                    // onSuccess is not called.
                    yield break;
                }
                if (onProgress != null)
                {
                    // Reports the completed count and the total, for example (3, 10) after the
                    // third of ten files.
                    onProgress(i + 1, list.Count);
                }
            }

            // Unlike onProgress and onFailure, onSuccess is called without a null check, so it
            // must be supplied.
            onSuccess();
        }

        /// <summary>
        /// 保存したバナー画像をすべて削除
        /// </summary>
        public void Repair(Action onFinish)
        {
            ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.DeleteDirectory(BannerDirectory, true);
            onFinish();
        }

        private static string FileName(long id, string hash)
        {
            // For example, id 12 and hash abc give 12_abc.png.
            return "{0}_{1}.png".Formats(id, hash);
        }

        private static string FilePath(long id, string hash)
        {
            return BannerDirectory + "/" + FileName(id, hash);
        }
    }
}
