/*
 * Describes the authenticated GET for the App Store product list from ios/items, parsed as
 * PaymentItem entries; only 200 is listed as success.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Api
{
    /**
     * AppStore商品一覧API
     */
    public class AppStorePaymentListApiRequest : ApiRequestBaseWithAuthentication<
        JsonParser<ApiDataList<PaymentItem>>, ApiDataList<PaymentItem>>
    {
        public AppStorePaymentListApiRequest()
        {
            uri = GlobalSetting.Payment.HostWithPath("ios/items");
            method = ApiRequestHttpMethod.Get;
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
    }
}
