/*
 * Describes the authenticated POST that sends an App Store receipt to the payment host's
 * ios/purchase path and parses the updated User; 201 is the listed success code. Its error codes
 * and message templates match those of the Android finish request.
 */
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Api
{
    /**
     * AppStore課金終了通知API
     */
    public class AppStorePaymentFinishApiRequest : ApiRequestBaseWithAuthentication<
        JsonParser<ApiDataSimple<User>>, ApiDataSimple<User>>
    {
        public static readonly string ErrorCodeOrderVerifyFailed = "order_verify_failed";
        public static readonly string ErrorCodeProductNotFound = "product_not_found";
        public static readonly string ErrorCodeAlreadyPurchased = "already_purchased";
        public static readonly string ErrorWordOrderVerifyFailed = "購入に失敗しました。\nアプリを再起動し、再度課金手順を実行してください。";
        public static readonly string ErrorWordProductNotFound = "購入対象のアイテムが見つかりませんでした。\nサポートにお問い合わせください。\n注文番号：{0}";
        /// <summary>
        /// {0} is the order number and {1} the error code after the gbl_ prefix; string formatting
        /// fails if either argument is missing.
        /// </summary>
        public static readonly string ErrorWordOtherProblem = "購入に失敗しました。\nアプリを再起動し、再度課金手順を実行してください。\n\n"
                + "問題が解消されない場合は、サポートまでお問い合わせください。\n"
                + "(お問い合わせの際には下記のコードをお伝えください。)\n"
                + "・注文番号：{0}\n・エラーコード[gbl_{1}]";
        
        public AppStorePaymentFinishApiRequest(string receipt)
        {
            uri = GlobalSetting.Payment.HostWithPath("ios/purchase");
            method = ApiRequestHttpMethod.Post;
            
            // リクエストパラメータ
            parameters.Add("receipt", receipt);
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
