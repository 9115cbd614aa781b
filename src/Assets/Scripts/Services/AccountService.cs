/*
 * Handles the account lifecycle using the API requests and local DAOs. Creating a user saves the
 * issued account, Login uses the saved credentials, and TakeOver logs in with other credentials.
 * Nickname changes are validated locally before anything is sent. Each call builds a request,
 * attaches a handler that shows a loading indicator, and reports through success and failure
 * callbacks. Server error codes are mapped to AccountError, whose user-facing text comes from
 * GetErrorString.
 */
namespace Selririx.Moefan.Services
{
    using Selririx.Framework;
    using Selririx.Moefan.Data;
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Data.Dao;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Utils.Extensions;
    using System;

    /// <summary>
    /// アカウントの作成・ログイン・引き継ぎ
    /// </summary>
    public class AccountService
    {
        public enum AccountError
        {
            None,
            EmptyNickname,
            LengthShortage,
            LengthOver,
            NGWord,
            NoAgreement,
            InvalidGrant,
            Error,
        }

        AccountDao accountDao;
        TutorialReportStatusDao tutorialReportStatusDao;

        public AccountService(AccountDao accountDao, TutorialReportStatusDao tutorialReportStatusDao)
        {
            this.accountDao = accountDao;
            this.tutorialReportStatusDao = tutorialReportStatusDao;
        }

        /// <summary>
        /// アカウントが保存されているか
        /// </summary>
        public bool Exists()
        {
            return accountDao.Load().IsDefined();
        }

        /// <summary>
        /// リソースをダウンロード済みか
        /// </summary>
        public bool ExistDownloadResource()
        {
            var account = accountDao.Load();
            // A resourceVersion of zero or less counts as not downloaded, as does having no saved
            // account.
            return account.IsDefined() && account.Get().resourceVersion > 0;
        }

        public AccountError ValidateNickname(string nickname)
        {
            // Checks run in order, first for an empty name and then for length against
            // NickNameMaxLength. With a limit of 10, an 11-character name fails with LengthOver
            // and a 10-character one passes. NGWord is produced only by mapping the server's error
            // code.
            if (nickname.IsNullOrEmpty())
            {
                return AccountError.EmptyNickname;
            }
            if (nickname.Length > GlobalSetting.NickNameMaxLength)
            {
                return AccountError.LengthOver;
            }
            return AccountError.None;
        }

        public string GetErrorString(AccountError error)
        {
            switch (error)
            {
                case AccountError.None:
                    return string.Empty;
                case AccountError.EmptyNickname:
                    return "ニックネームを入力してください。\n";
                case AccountError.LengthShortage:
                    return "ニックネームが短すぎます。\n";
                case AccountError.LengthOver:
                    // The limit is read from GlobalSetting, so changing it also updates this
                    // message.
                    return "ニックネームは" + GlobalSetting.NickNameMaxLength + "文字以内で入力してください。\n";
                case AccountError.NGWord:
                    return "使用できない文字列が含まれています。\n";
                case AccountError.NoAgreement:
                    return "利用規約に同意してください。\n";
                case AccountError.InvalidGrant:
                    return "IDまたはパスワードが正しくありません。\n";
                default:
                    return "エラーが発生しました。\n";
            }
        }

        /// <summary>
        /// ユーザーを作成し、発行されたアカウントを保存する
        /// </summary>
        public void CreateAccount(string nickname, Action onSuccess, Action<AccountError> onFailure)
        {
            var request = new UserCreateApiRequest(nickname);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<Account>>(res =>
            {
                // The account issued by the server is saved before onSuccess runs, so the callback
                // can rely on it being stored.
                accountDao.Save(res.GetApiResponse().Data.entry);
                onSuccess();
            }, res =>
            {
                onFailure(ToAccountError(res.GetApiResponse().Error));
                return false;
            });
            request.Send();
        }

        /// <summary>
        /// 保存されたアカウントでログインする
        /// </summary>
        public void Login(Action onSuccess, Action onFailure)
        {
            // Requires a saved account, whose stored username and password are the credentials
            // sent.
            var account = accountDao.LoadOrException();
            var request = new LoginApi(account.username, account.password);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<Auth>(res =>
            {
                onSuccess();
            }, res =>
            {
                onFailure();
                return true;
            });
            request.Send();
        }

        /// <summary>
        /// 別のアカウントのID/パスワードでログインし、そのアカウントに切り替える
        /// </summary>
        public void TakeOver(string username, string password, Action onSuccess, Action<AccountError> onFailure)
        {
            var request = new LoginApi(username, password);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<Auth>(res =>
            {
                // 引き継いだアカウントはチュートリアルの報告をしない
                tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.End);
                onSuccess();
            }, res =>
            {
                // The server error code is mapped once and used both for the callback and for the
                // returned flag.
                var error = ToAccountError(res.GetApiResponse().Error);
                onFailure(error);
                // The handler gets false only for wrong credentials and true for any other error
                // code.
                return error != AccountError.InvalidGrant;
            });
            request.Send();
        }

        /// <summary>
        /// ニックネームを変更する
        /// </summary>
        public void ChangeNickname(string nickname, Action onSuccess, Action<AccountError> onFailure)
        {
            // An invalid name fails locally through onFailure, and no request is sent.
            var validateError = ValidateNickname(nickname);
            if (validateError != AccountError.None)
            {
                onFailure(validateError);
                return;
            }

            var request = new UserNicknameChangeApiRequest(nickname);
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>(res =>
            {
                // The user record in the response is passed to UserDataManager.Renew before
                // onSuccess runs.
                ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(res.GetApiResponse().Data.entry);
                onSuccess();
            }, res =>
            {
                onFailure(ToAccountError(res.GetApiResponse().Error));
                return false;
            });
            request.Send();
        }

        /// <summary>
        /// Maps the NG-word code to NGWord and invalid_grant to InvalidGrant. Any other code
        /// becomes Error.
        /// </summary>
        private AccountError ToAccountError(string code)
        {
            if (code == UserCreateApiRequest.ErrorCodeNgWord)
            {
                return AccountError.NGWord;
            }
            if (code == "invalid_grant")
            {
                return AccountError.InvalidGrant;
            }
            return AccountError.Error;
        }
    }
}
