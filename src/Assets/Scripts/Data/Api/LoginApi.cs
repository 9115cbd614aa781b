/*
 * Builds a password-grant token request against the auth host and, on success, stores the
 * credentials together with the returned access and refresh tokens. One constructor takes
 * credentials given by the caller; the other reuses those already stored, so a new token can be
 * obtained without asking the user. It derives from ApiRequestBase rather than the authentication
 * variant.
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
    public class LoginApi : ApiRequestBase<JsonParser<Auth>, Auth> 
    {
        private readonly AccountDao accountDao;
        private readonly string username;
        private readonly string password;
        
        // リフレッシュ用の処理
        public LoginApi()
        {
            accountDao = new AccountDao();
            // Depends on an account already being saved; LoadOrException is used instead of Load,
            // so this constructor has no fallback.
            var account = accountDao.LoadOrException();

            username = account.username;
            password = account.password;

            InitializeParameter();
        }

        // ログイン用の処理
        public LoginApi(string username, string password)
        {
            accountDao = new AccountDao();
            this.username = username;
            this.password = password;

            InitializeParameter();
        }

        // パラメーターの初期化
        private void InitializeParameter()
        {
            uri = GlobalSetting.Auth.HostWithPath("token/");
            method = ApiRequestHttpMethod.Post;

            parameters.Add("grant_type", "password");
            parameters.Add("username", username);
            parameters.Add("password", password);
            parameters.Add("client_id", GlobalSetting.ClientId);
            parameters.Add("client_secret", GlobalSetting.ClientSecret);
        }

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
            
            var accountOption = accountDao.Load();
            
            // A missing account is replaced by a new one, so the first successful login creates
            // the stored record.
            var account = accountOption.GetOrElse(new Account());
            
            account.username = username;
            account.password = password;
            account.accessToken = responseData.access_token;
            account.refreshToken = responseData.refresh_token;

            accountDao.Save(account);
        }
    }
}
