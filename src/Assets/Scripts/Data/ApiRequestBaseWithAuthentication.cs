/*
 * Adds bearer-token authentication on top of the base request. CreateRequestMessage attaches the
 * saved access token, and Execute retries after a 401 once the token has been refreshed or the
 * user has logged in again.
 */
using System.Collections;
using System.Net.Http;
using System.Net.Http.Headers;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Data
{
    // 認証付きAPIリクエスト
    // アクセストークンをBearerで送り、401ならRefreshApiで一度だけ更新して送り直す
    public abstract class ApiRequestBaseWithAuthentication<TParser, TData> : ApiRequestBase<TParser, TData> where TParser : ApiParser<TData>, new()
    {
        public ApiRequestBaseWithAuthentication()
            : base()
        {
        }

        internal override HttpRequestMessage CreateRequestMessage()
        {
            var message = base.CreateRequestMessage();
            var account = new AccountDao().Load();
            // With no saved account, the request goes out without an Authorization header.
            if (account.IsDefined())
            {
                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", account.Get().accessToken);
            }
            return message;
        }

        internal override IEnumerator Execute()
        {
            yield return base.Execute();

            // Transport errors and any status other than 401 end here, keeping the first result.
            if (IsError() || response.StatusCode != 401)
            {
                yield break;
            }

            var refresh = new RefreshApi();
            yield return refresh.Run();
            if (!refresh.IsSuccess())
            {
                // Only the specific invalid_grant_for_refresh error falls through to a fresh
                // login. Any other refresh failure stops here, leaving this request's 401 response
                // as the result.
                if (refresh.IsError() || refresh.GetApiResponse().Error != "invalid_grant_for_refresh")
                {
                    yield break;
                }
                // リフレッシュトークンも無効なら保存したID/パスワードでログインし直す
                var login = new LoginApi();
                yield return login.Run();
                if (!login.IsSuccess())
                {
                    yield break;
                }
            }

            // If this second attempt also gets a 401, that response is returned as it is, with no
            // further retry.
            yield return base.Execute();
        }
    }
}
