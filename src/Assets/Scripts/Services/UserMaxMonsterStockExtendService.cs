/*
 * Asks the server to raise the current user's monster stock limit for a stone price taken from
 * configuration, then hands the result to the caller. Extend reads the price, the wallet total and
 * the current limit, and sends them in one request. On success it replaces the user held by
 * UserDataManager with the server's afterUser, then calls onSuccess with the before and after
 * users. Two known error codes get their own confirmation dialog; other errors are left to the
 * request handler.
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

    public class UserMaxMonsterStockExtendService
    {
        private ConfigurationDao configurationDao;

        public UserMaxMonsterStockExtendService(ConfigurationDao configurationDao)
        {
            this.configurationDao = configurationDao;
        }

        public void Extend(Action<User, User> onSuccess)
        {
            User currentUser = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;

            int extendMaxMonsterStockStone = configurationDao.LoadOrException().extendMaxMonsterStockStone;
            long walletTotal = currentUser.wallet.GetTotal();
            int maxMonsterStockCount = currentUser.maxMonsterStockCount;

            // Price, wallet total and limit are sent as read just now; whatever the server returns
            // in afterUser is what the app keeps afterwards.
            ExtendMaxMonsterStockApiRequest extendMaxMonsterStockApiRequest = new ExtendMaxMonsterStockApiRequest(extendMaxMonsterStockStone, walletTotal, maxMonsterStockCount);
            extendMaxMonsterStockApiRequest.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<ExtendMaxMonsterStockResult>>(
                res =>
                {
                    ApiDataSimple<ExtendMaxMonsterStockResult> data = res.GetApiResponse().Data;
                    // Renew runs before onSuccess, so the callback runs once the stored user has
                    // been replaced, while still receiving beforeUser for old-versus-new
                    // comparisons.
                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(data.entry.afterUser);
                    onSuccess(data.entry.beforeUser, data.entry.afterUser);
                },
                res =>
                {
                    string errorCode = res.GetApiResponse().Error;
                    // For either handled code the dialog is shown here and false is returned; any
                    // other code returns true, and what ApiRequestHandlerWithLoadingIndicator does
                    // with that is defined there.
                    if (errorCode == ExtendMaxMonsterStockApiRequest.ErrorCodeStockLimit)
                    {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", ExtendMaxMonsterStockApiRequest.ErrorWordStockLimit);
                        return false;
                    }
                    else if (errorCode == ExtendMaxMonsterStockApiRequest.ErrorCodeShortageStone)
                    {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", ExtendMaxMonsterStockApiRequest.ErrorWordShortageStone);
                        return false;
                    }
                    return true;
                }
            );
            extendMaxMonsterStockApiRequest.Send();
        }
    }
}
