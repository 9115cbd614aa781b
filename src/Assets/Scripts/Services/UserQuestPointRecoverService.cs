/*
 * Asks the server to restore the current user's quest points for a stone price taken from
 * configuration. Recover sends the price and wallet total. On success the user held by
 * UserDataManager is replaced with the server's afterUser, and onSuccess gets the before and after
 * users. An already-recovered state and a stone shortage each show a confirmation dialog; other
 * errors go back to the request handler.
 */
namespace Selririx.Moefan.Services
{
    using Selririx.Framework;
    using Selririx.Moefan.Data;
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Data.Dao;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Utils.Extensions;
    using System;

    public class UserQuestPointRecoverService
    {
        private ConfigurationDao configurationDao;

        public UserQuestPointRecoverService(ConfigurationDao configurationDao)
        {
            this.configurationDao = configurationDao;
        }

        public void Recover(Action<User, User> onSuccess)
        {
            User currentUser = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;

            int recoverQuestPointStone = configurationDao.LoadOrException().recoverQuestPointStone;
            long walletTotal = currentUser.wallet.GetTotal();

            // Unlike the stock extension, only the price and wallet total are sent; no current
            // point count goes with the request.
            RecoverQuestPointApiRequest recoverQuestPointApiRequest = new RecoverQuestPointApiRequest(recoverQuestPointStone, walletTotal);
            recoverQuestPointApiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<RecoverQuestPointResult>>(
                res =>
                {
                    ApiDataSimple<RecoverQuestPointResult> data = res.GetApiResponse().Data;
                    // Renew runs before onSuccess, so the callback runs once the stored user holds
                    // the recovered state.
                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(data.entry.afterUser);
                    onSuccess(data.entry.beforeUser, data.entry.afterUser);
                },
                res =>
                {
                    string errorCode = res.GetApiResponse().Error;
                    // For both handled codes the dialog is shown here and false is returned; any
                    // other code returns true for ApiRequestHandlerWithLoadingIndicator to deal
                    // with.
                    if (errorCode == RecoverQuestPointApiRequest.ErrorCodeAlreadyRecovered)
                    {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", RecoverQuestPointApiRequest.ErrorWordAlreadyRecovered);
                        return false;
                    }
                    else if (errorCode == RecoverQuestPointApiRequest.ErrorCodeShortageStone)
                    {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", RecoverQuestPointApiRequest.ErrorWordShortageStone);
                        return false;
                    }
                    return true;
                }
            );
            recoverQuestPointApiRequest.Send();
        }
    }
}
