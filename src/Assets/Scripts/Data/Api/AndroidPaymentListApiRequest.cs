/*
 * Describes the authenticated GET for the Android product list from the payment host, parsed as a
 * list of PaymentItem; success is status 200 only.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Api
{
    /**
     * Android商品一覧API
     */
    public class AndroidPaymentListApiRequest : ApiRequestBaseWithAuthentication<
        JsonParser<ApiDataList<PaymentItem>>, ApiDataList<PaymentItem>>
    {
        public AndroidPaymentListApiRequest()
        {
            uri = GlobalSetting.Payment.HostWithPath("android/items");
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
