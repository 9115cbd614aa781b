/*
 * Refreshes the locally saved list of quest helpers from the server. UpdateData optionally shows
 * the global load indicator, then GetUserQuestHelper sends the list request. On success the list
 * is saved through UserQuestHelperDao, the indicator is hidden and onSuccess runs; on failure only
 * the indicator is hidden. DeleteData clears the saved data, and IsUpdated always reports false.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Services
{
    public class UserQuestHelperService
    {
        private UserQuestHelperDao userQuestHelperDao;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UserQuestHelperService(UserQuestHelperDao userQuestHelperDao)
        {
            this.userQuestHelperDao = userQuestHelperDao;
        }
        /// <summary>
        /// フレンド情報を更新する
        /// APIから、フレンド情報を取り出し、新たにDBに保存する。
        /// </summary>
        public void UpdateData(Action onSuccess, bool needIndicator = true)
        {
            // Show and hide are both guarded by the same needIndicator flag, so every path that
            // shows the indicator also hides it, on success and on failure alike.
            if (needIndicator)
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
            }
            Action<List<UserQuestHelper>> onSuccesss = userQuestHelpers =>
            {
                // Saving happens before onSuccess, so the callback can already read the new list
                // through the DAO.
                userQuestHelperDao.Save(userQuestHelpers);

                if (needIndicator)
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
                }
                onSuccess();
            };
            // onSuccess is not called on failure; returning true passes the error on to
            // ApiRequestHandlerBasic, with no dialog of its own here.
            Func<String, bool> onFailure = error =>
            {
                if (needIndicator)
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
                }
                return true;
            };

            this.GetUserQuestHelper(onSuccesss, onFailure);
        }
        
        /// <summary>
        /// フレンド一覧API叩く
        /// </summary>
        /// <param name="onSuccess">フレンド一覧情報</param>
        private void GetUserQuestHelper(Action<List<UserQuestHelper>> onSuccess, Func<string, bool> onFailure)
        {
            UserQuestHelperListApiRequest apiRequest = new UserQuestHelperListApiRequest();
            // ApiRequestHandlerBasic is used rather than the indicator variant, since UpdateData
            // manages the indicator itself according to needIndicator.
            apiRequest.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataList<UserQuestHelper>>(
                res =>
                {
                    ApiDataList<UserQuestHelper> data = res.GetApiResponse().Data;
                    List<UserQuestHelper> helpers = data.entry;

                    onSuccess(helpers);
                },
                res =>
                {
                    string error = res.GetApiResponse().Error;
                    return onFailure(error);
                });
            apiRequest.Send();
        }
        /// <summary>
        /// データが更新済みかをチェック
        /// </summary>
        public bool IsUpdated()
        {
            // Always false, whatever data is saved.
            return false;
        }
        /// <summary>
        /// データを削除する
        /// ログアウト時に利用する。
        /// ログアウト時に、DBはクリアしても、Prefsはクリアしていないので残り続ける。
        /// </summary>
        public void DeleteData()
        {
            userQuestHelperDao.Delete();
        }
    }
}
