/*
 * Builds a refresh-token grant request from the stored account. On success it saves only the new
 * access token, leaving the stored refresh token and credentials as they were. On failure it
 * renames the invalid_grant error.
 */
using System.Collections.Generic;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Data.Api
{
    /**
     * リフレッシュAPI
     */
    public class RefreshApi : ApiRequestBase<JsonParser<Auth>, Auth> 
    {
        private readonly AccountDao accountDao;
        
        public RefreshApi()
        {
            accountDao = new AccountDao();
            var account = accountDao.LoadOrException();

            uri = GlobalSetting.Auth.HostWithPath("token/");
            method = ApiRequestHttpMethod.Post;

            parameters.Add("grant_type", "refresh_token");
            parameters.Add("refresh_token", account.refreshToken);
            parameters.Add("client_id", GlobalSetting.ClientId);
            parameters.Add("client_secret", GlobalSetting.ClientSecret);
        }

        /**
         * API成功ステータスコード
         */
        protected override List<int> GetApiSuccessStatusCodes()
        {
            return new List<int>
            {
                200
            };
        }

        protected override void OnApiSuccess()
        {
            var responseData = response.Data;
            
            Debug.Log("Refresh Success : " + responseData);

            // Reloaded here rather than kept from the constructor, so the save starts from the
            // record as stored when the response arrives.
            var account = accountDao.LoadOrException();
            account.accessToken = responseData.access_token;

            accountDao.Save(account);
        }

        protected override void OnApiFailure()
        {
            base.OnApiFailure();

            if (response.Error.IsDefined())
            {
                switch (response.Error)
                {
                    case "invalid_grant":
                        // LoginApi leaves invalid_grant unchanged, so after this rename a rejected
                        // refresh and a rejected login carry different codes; other errors stay as
                        // the base class set them.
                        response.Error = "invalid_grant_for_refresh";
                        break;
                }
            }
        }
    }
}
