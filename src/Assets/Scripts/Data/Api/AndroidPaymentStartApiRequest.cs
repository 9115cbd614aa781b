/*
 * Describes the authenticated POST that opens an Android purchase for one product id on the
 * payment host, parsing an AndroidPaymentTransaction; only 201 is in the success list. One error
 * code and its message cover a missing product.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Api
{
    /**
     * Android課金開始API
     */
    public class AndroidPaymentStartApiRequest : ApiRequestBaseWithAuthentication<
        JsonParser<ApiDataSimple<AndroidPaymentTransaction>>, ApiDataSimple<AndroidPaymentTransaction>>
    {
        public static readonly string ErrorCodeProductNotFound = "product_not_found";
        /// <summary>
        /// Unlike the finish request's version, this message has no order-number placeholder.
        /// </summary>
        public static readonly string ErrorWordProductNotFound = "購入対象のアイテムが見つかりませんでした。\nサポートにお問い合わせください。";
        
        public AndroidPaymentStartApiRequest(string productId)
        {
            uri = GlobalSetting.Payment.HostWithPath("android/purchase/start");
            method = ApiRequestHttpMethod.Post;
            
            // リクエストパラメータ
            parameters.Add("productId", productId);
        }

        /**
         * API成功ステータスコード
         */
        protected override List<int> GetApiSuccessStatusCodes()
        {
            return new List<int>
            {
                201
            };
        }
    }
}
