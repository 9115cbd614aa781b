/*
 * Sends the login-bonus receive request. On success it records the current time under a fixed key,
 * renews the user data from the result and passes the result to the caller. IsReceived reports
 * whether that record falls on today's date within the current clock hour.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Services
{
    public class LoginBonusReceiveService
    {
        public LoginBonusReceiveService()
        {
        }

        /// <summary>
        /// Key written by MarkReceive and read by IsReceived.
        /// </summary>
        private static readonly string LoginBonueReceivedKey = "LoginBonusReceiveService.Receive";

        public void Receive(Action<LoginBonusReceiveResult> onSuccess)
        {
            LoginBonusReceiveApiRequest req = new LoginBonusReceiveApiRequest();
            req.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<LoginBonusReceiveResult>>(
                (ApiRequest<ApiDataSimple<LoginBonusReceiveResult>> res) => {
                    // The receive time is stored before the entry is read or the user renewed, so
                    // it is recorded even if a later step in this callback throws.
                    MarkReceive();

                    LoginBonusReceiveResult result = res.GetApiResponse().Data.entry;
                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(result.user);
                    onSuccess(result);
                },
                null,
                null
            );
            req.Send();
        }

        private void MarkReceive()
        {
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(LoginBonueReceivedKey, DateTime.Now);
        }

        /// <summary>
        /// Uses the same same-date, same-hour rule as FriendService.IsUpdated: a receive at 8:50
        /// reads as received at 8:59 but not at 9:00; nothing stored gives false.
        /// </summary>
        public bool IsReceived()
        {
            Option<DateTime> lastUpdatedTimeOption = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<DateTime>(LoginBonueReceivedKey);
            if (lastUpdatedTimeOption.IsDefined())
            {
                DateTime lastUpdatedTime = lastUpdatedTimeOption.Get();
                if (lastUpdatedTime.Hour != DateTime.Now.Hour || lastUpdatedTime.Date != DateTime.Now.Date)
                {
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
