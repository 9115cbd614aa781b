/*
 * Runs the Android in-app purchase flow by pairing Google billing plugin events with game-server
 * API requests. Enabling subscribes handlers to GoogleIABManager's events and initializes the
 * plugin once; when billing is supported, the server's payment list is fetched and its product ids
 * are queried in the store inventory. The inventory result either finishes a pending purchase or
 * builds one list entry per product known to both sides, and a tap starts a server transaction
 * whose payload goes into the store purchase. A store purchase is verified by the server and then
 * consumed, and consumption reports the sale and calls the success listener. currentSkuList, set
 * by the inventory query, and currentProductId, set by the start request, are shared across these
 * callbacks, so the inventory query must succeed before any purchase starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Payment
{
    /// <summary>
    /// Each step ends in either onPurchaseSuccessListener or onPurchaseFailedListener, mostly after
    /// the user closes a dialog.
    /// </summary>
    public class AndroidPlatformPaymentController : PlatformPaymentController
    {
        //
        // Google billing
        // ResponseCode https://developer.android.com/google/play/billing/billing_reference.html
        // ErrorCode    https://developer.android.com/google/play/billing/billing_reference.html#billing-codes
        //
        // result codes returned from Google's billing systems (returned via IBillingService.sendRequest)
        public static readonly int BILLING_RESPONSE_RESULT_OK = 0;
        /// <summary>
        /// Store response codes as delivered to purchaseFailedEvent; the value 7 here is the one
        /// the switch there treats as an item still owned.
        /// </summary>
        public static readonly int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
        public static readonly int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;
        public static readonly int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4;
        public static readonly int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR = 5;
        public static readonly int BILLING_RESPONSE_RESULT_ERROR = 6;
        public static readonly int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7;
        public static readonly int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

        // 
        // IABHelper 独自のエラー
        // not part of the specification...used internally by GoogleIABPlugin and IABHelper
        // 
        public static readonly int IABHELPER_ERROR_BASE = -1000;
        public static readonly int IABHELPER_REMOTE_EXCEPTION = -1001;
        public static readonly int IABHELPER_BAD_RESPONSE = -1002;
        public static readonly int IABHELPER_VERIFICATION_FAILED = -1003;
        public static readonly int IABHELPER_SEND_INTENT_FAILED = -1004;
        public static readonly int IABHELPER_USER_CANCELLED = -1005;
        public static readonly int IABHELPER_UNKNOWN_PURCHASE_RESPONSE = -1006;
        public static readonly int IABHELPER_MISSING_TOKEN = -1007;

        /// <summary>
        /// Keeps GoogleIAB.init and signature checking to the first OnEnable of this instance,
        /// since OnEnable can run many times.
        /// </summary>
        private bool Initialized = false;
        /// <summary>
        /// Set only after the server accepts a purchase start, cleared on cancel, other failures
        /// and consume success; the already-owned branch needs it to know what to consume.
        /// </summary>
        private string currentProductId;

        /// <summary>
        /// The list container and the row prefab, supplied by the owner; each matched product is
        /// instantiated as a child of the container.
        /// </summary>
        private GameObject paymentListContainerObject;
        private GameObject paymentItemPrefab;

        // 取得したPaymentListの中で自分が所持しているPaymentItem
        private List<PaymentItem> myPaymentItems;
        private GoogleSkuInfo currentSku;
        /// <summary>
        /// Store details from the last inventory query; purchase start and consume success look
        /// products up here by productId.
        /// </summary>
        private List<GoogleSkuInfo> currentSkuList;
        public AndroidPlatformPaymentController(GameObject paymentListContainerObject, GameObject paymentItemPrefab) : base()
        {
            this.paymentListContainerObject = paymentListContainerObject;
            this.paymentItemPrefab = paymentItemPrefab;
        }

        public override void OnEnable()
        {
            // The events are reached through the class, not an instance, so every += must be
            // matched in OnDisable; enabling twice without disabling would attach each handler
            // twice and run it twice per event.
            GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

            if (!Initialized)
            {
                // Prime31 の IAP 使う場合は必須らしいです。
                // https://prime31.zendesk.com/hc/en-us/articles/202364839-Android-The-signature-does-not-match-the-data-
                GoogleIAB.init(GlobalSetting.GooglePlayLicenseKey);

                // Set this to true to have the GoogleIABPlugin validate the signature using the developerPublicKey
                GoogleIAB.setAutoVerifySignatures(true);

                Initialized = true;
            }
        }

        /// <summary>
        /// Removes the same delegates added in OnEnable so no handler fires while the screen is
        /// inactive.
        /// </summary>
        public override void OnDisable()
        {
            GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
        }

        public override void OnApplicationQuit()
        {
            // サービスから切断する
            GoogleIAB.unbindService();
        }

        // ロード完了時実行
        private void billingSupportedEvent()
        {
            // Runs when GoogleIABManager raises billingSupportedEvent; the server decides which
            // products are offered, and only their ids are sent to the store query.
            Debug.Log("Call billingSupportedEvent");

            AndroidPaymentListApiRequest request = new AndroidPaymentListApiRequest();

            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<PaymentItem>>((success) =>
            {
                myPaymentItems = success.GetApiResponse().Data.entry;
                List<string> productIds = myPaymentItems.Map((e) => e.productId);
                // The indicator stays up across the store query and is hidden by either inventory
                // handler.
                GlobalMenuManager.Instance.ShowLoadIndicator();
                // 商品リストを取得する
                GoogleIAB.queryInventory(productIds.ToArray());
            }, (failed) =>
            {
                // The failure listener runs only once the user closes the dialog.
                GlobalMenuManager.Instance.OpenDialogPopupWindow("エラー", "アイテムリストの取得に失敗しました。\n{0}".Formats(failed.GetApiResponse().Error), () => { onPurchaseFailedListener(); });
                return false;
            });

            request.Send();
        }

        private void billingNotSupportedEvent(string error)
        {
            Debug.Log("Call billingNotSupportedEvent: " + error);

            GlobalMenuManager.Instance.HideLoadIndicator();

            onPurchaseFailedListener();
        }

        // 購入商品の詳細を取得し終わった時に実行
        private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            // Logs how many pending purchases and product details the store returned, then dumps
            // both lists.
            Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
            Prime31.Utils.logObject(purchases);
            Prime31.Utils.logObject(skus);

            // A pending purchase from an earlier session is finished instead of showing the list;
            // only purchases[0] is sent in this pass, and the list is not built in this branch.
            if (purchases.Count > 0)
            {
                currentSkuList = skus;
                GlobalMenuManager.Instance.ShowLoadIndicator();
                sendSuccessRequest(purchases[0]);
            }
            else
            {
                currentSkuList = skus;
                GlobalMenuManager.Instance.ShowLoadIndicator();

                // Server items with no matching store product are skipped, so only products known
                // to both sides get a row.
                foreach (var myPaymentItem in myPaymentItems)
                {
                    var maybeSku = skus.FindOption((sku) => sku.productId == myPaymentItem.productId);
                    if (maybeSku.IsDefined())
                    {
                        var paymentItem = myPaymentItem;
                        var sku = maybeSku.Get();
                        // The stored limit is read as a nested option and flattened; with no
                        // stored limit the whole chain yields true and the item stays purchasable.
                        bool purchasable = MemoryStorageManager.Instance.Load<Option<long>>(MemoryStorageManager.StorageKey.UsableMoneyLimitation)
                            .FlatMap((maybeLimitation) => maybeLimitation)
                            .Map((limitation) =>
                            {
                                // Example: a limit of 3000 with 2900 already used this month
                                // leaves 100, and a 120000000 micros price gives 120, so 100 >=
                                // 120 is false and the row is shown as not purchasable.
                                var restMonthLimitation = limitation - UserDataManager.Instance.CurrentUser.wallet.usedMoneyInThisMonth;
                                // Integer division drops the fraction, so 990000 micros counts as
                                // 0 toward the monthly limit.
                                var consumptionMoney = sku.priceAmountMicros / 1000000;
                                return StructUtil.Wrap(restMonthLimitation >= consumptionMoney);
                            })
                            .GetOrElse(true);

                        GameObject paymentItemObject = UnityEngine.Object.Instantiate<GameObject>(paymentItemPrefab);
                        // Passing false keeps the prefab's local position and scale under the
                        // container instead of preserving its world placement.
                        paymentItemObject.transform.SetParent(paymentListContainerObject.transform, false);
                        PaymentItemController paymentItemController =
                            paymentItemObject.GetComponent<PaymentItemController>();
                        paymentItemController.Initialize(sku.productId, paymentItem.coin, paymentItem.description, sku.price, purchasable);
                        // A tap on the row reports its store productId back through
                        // onPurchaseStart.
                        paymentItemController.onPurchaseStart += onPurchaseStart;
                    }
                }

                // Called after every row is built, so listeners see the complete list.
                onPurchaseListLoaded();

                GlobalMenuManager.Instance.HideLoadIndicator();
            }
        }

        // 購入商品の詳細取得に失敗した時に実行
        private void queryInventoryFailedEvent(string error)
        {
            Debug.Log("queryInventoryFailedEvent Error {0}".Formats(error));

            // Hides the indicator shown before the query and reports failure without a dialog.
            GlobalMenuManager.Instance.HideLoadIndicator();

            onPurchaseFailedListener();
        }

        // 購入完了時
        private void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
        {
            // Only logs; the flow continues when purchaseSucceededEvent or purchaseFailedEvent
            // arrives.
            Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
        }

        private void onPurchaseStart(string productId)
        {
            // Blocks the back key for the whole purchase; it is unblocked in purchaseFailedEvent
            // and both consume handlers.
            AndroidBackKeyManager.Instance.BlockBackKeyAction();

            currentSku = currentSkuList.Find(s => s.productId == productId);

            // The server must open a transaction first; its payload travels with the store
            // purchase as developer payload.
            AndroidPaymentStartApiRequest request = new AndroidPaymentStartApiRequest(productId);
            request.ApiRequestHandler =
                new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<AndroidPaymentTransaction>>((success) =>
                {
                    string payload = success.GetApiResponse().Data.entry.payload;

                    Debug.Log("Start Purchase Success. DeveloperPayload[{0}]".Formats(payload));
                    currentProductId = productId;
                    GlobalMenuManager.Instance.ShowLoadIndicator();
                    GoogleIAB.purchaseProduct(productId, payload);
                }, (failed) =>
                {
                    string errorCode = failed.GetApiResponse().Error;
                    // A missing product gets its own message; every other code is shown raw inside
                    // the generic message.
                    if (errorCode == AndroidPaymentStartApiRequest.ErrorCodeProductNotFound)
                    {
                        GlobalMenuManager.Instance.OpenDialogPopupWindow("エラー", AndroidPaymentStartApiRequest.ErrorWordProductNotFound, () => { onPurchaseFailedListener(); });
                    }
                    else
                    {
                        GlobalMenuManager.Instance.OpenDialogPopupWindow("エラー", "購入開始に失敗しました。\n{0}".Formats(failed.GetApiResponse().Error), () => { onPurchaseFailedListener(); });
                    }
                    return false;

                });

            request.Send();
        }

        // 支払い処理が正常終了した際に実行
        private void purchaseSucceededEvent(GooglePurchase purchase)
        {
            Debug.Log("purchaseSucceededEvent: " + purchase);

            // Hides the indicator from the purchase start; sendSuccessRequest then runs its own
            // server request.
            GlobalMenuManager.Instance.HideLoadIndicator();

            sendSuccessRequest(purchase);
        }

        private void sendSuccessRequest(GooglePurchase purchase)
        {
            // The server verifies the store signature and original JSON before crediting the user.
            AndroidPaymentFinishApiRequest request = new AndroidPaymentFinishApiRequest(purchase.signature, purchase.originalJson);

            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>((success) =>
            {
                // ユーザーDataを更新
                UserDataManager.Instance.Renew(success.GetApiResponse().Data.entry);

                // Consuming the product after the server has credited it lets the same product be
                // bought again; until then the store keeps it owned.
                GlobalMenuManager.Instance.ShowLoadIndicator();
                GoogleIAB.consumeProduct(purchase.productId);
            }, (failed) =>
            {
                // 既に受け取り処理を行っている場合は、エラーが出るが、再度受け取りを行い、消費する
                string errorCode = failed.GetApiResponse().Error;
                // Without this consume the store would keep the item owned and the next purchase
                // would fail with code 7.
                if (errorCode == AndroidPaymentFinishApiRequest.ErrorCodeAlreadyPurchased)
                {
                    GlobalMenuManager.Instance.ShowLoadIndicator();
                    GoogleIAB.consumeProduct(purchase.productId);
                }
                else if (errorCode == AndroidPaymentFinishApiRequest.ErrorCodeProductNotFound)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("エラー",
                        AndroidPaymentFinishApiRequest.ErrorWordProductNotFound.Formats(purchase.orderId),
                        () => { onPurchaseFailedListener(); });
                }
                else if (errorCode == AndroidPaymentFinishApiRequest.ErrorCodeOrderVerifyFailed)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("エラー",
                         AndroidPaymentFinishApiRequest.ErrorWordOrderVerifyFailed,
                         () => { onPurchaseFailedListener(); });
                }
                else
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("エラー",
                        AndroidPaymentFinishApiRequest.ErrorWordOtherProblem.Formats(purchase.orderId, errorCode),
                        () => { onPurchaseFailedListener(); });
                }

                // Every non-success path either consumes or shows a dialog whose close calls the
                // failure listener.
                return false;
            });

            request.Send();
        }

        // 支払い処理にエラーが起こった場合に実行
        private void purchaseFailedEvent(string error, int code)
        {
            AndroidBackKeyManager.Instance.UnblockBackKeyAction();
            Debug.Log("purchaseFailedEvent: " + error + ", " + code);

            GlobalMenuManager.Instance.HideLoadIndicator();

            // Example: a cancelled purchase (-1005) shows a notice with no callback, so
            // onPurchaseFailedListener is not called; code 7 with a known currentProductId
            // consumes it once the dialog closes.
            switch (code)
            {
                case -1005:
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("購入キャンセル", "購入がキャンセルされました。", null);
                    currentProductId = null;
                    break;
                case 7:
                    // すでに所持してるアイテムのため、継続
                    if (currentProductId != null)
                    {
                        GlobalMenuManager.Instance.OpenDialogPopupWindow("エラー", "以前の購入が完了していないアイテムです。購入完了状態にします。"
                            , () =>
                            {
                                // This consume goes straight to the store, and its outcome arrives
                                // in the consume handlers, which also clear currentProductId.
                                GoogleIAB.consumeProduct(currentProductId);
                            });
                    }
                    else
                    {
                        // With no product from this session there is nothing to consume here, so
                        // the flow reports failure directly.
                        onPurchaseFailedListener();
                    }
                    break;
                default:
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("エラー", "購入に失敗しました。\n{0}".Formats(code), () => { onPurchaseFailedListener(); });
                    currentProductId = null;
                    break;
            }
        }

        // 消費型アイテムを受け取りたときに実行
        private void consumePurchaseSucceededEvent(GooglePurchase purchase)
        {
            AndroidBackKeyManager.Instance.UnblockBackKeyAction();
            Debug.Log(("consumePurchaseSucceededEvent: {0} ".Formats(purchase.productId)) + purchase);

            // 現在の支払い情報を取得して一致した情報を取得
            GoogleSkuInfo sku = currentSkuList.Find(l => l.productId == purchase.productId);
            // NOTE: Andoroid の場合の価格は 1000000 が price の単位となる
            double price = sku.priceAmountMicros / 1000000.0d;
            KPIManager.Instance.SendPaymentAction(purchase.productId, sku.priceCurrencyCode, price);

            GlobalMenuManager.Instance.HideLoadIndicator();
            GlobalMenuManager.Instance.OpenDialogPopupWindow("購入完了", "購入が完了しました。", () =>
            {
                onPurchaseSuccessListener();
            });

            // Cleared right after the dialog opens, before the user closes it, so a later code 7
            // cannot reuse this product.
            currentProductId = null;
        }

        private void consumePurchaseFailedEvent(string error)
        {
            // Ends the purchase: the back key is unblocked and the indicator hidden before the
            // error dialog.
            AndroidBackKeyManager.Instance.UnblockBackKeyAction();
            GlobalMenuManager.Instance.HideLoadIndicator();

            Debug.Log("consumePurchaseFailedEvent: " + error);

            GlobalMenuManager.Instance.OpenDialogPopupWindow("エラー", "アイテムの消費に失敗しました。 {0}".Formats(error), () => { onPurchaseFailedListener(); });
        }
    }
}
