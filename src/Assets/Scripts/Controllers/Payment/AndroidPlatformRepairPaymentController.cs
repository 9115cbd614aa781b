/*
 * Runs a Google Play billing recovery pass that finishes purchases left incomplete. Enabling it
 * subscribes to the plugin's billing events and initializes billing once. A supported-billing
 * event fetches the product list from the game server and queries the store inventory for those
 * ids. If the inventory holds purchases, the user confirms and the first one is sent to the
 * server, then consumed, reported to KPI and closed with a completion dialog. An empty inventory
 * reports success at once, and failures show a dialog and call the failure listener.
 * currentSkuList carries the inventory's SKU details over to the consume handler.
 */
namespace Selririx.Moefan.Controllers.Payment {
    using Data;
    using Data.Api;
    using Selririx.Framework;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Utils.Extensions;
    using Prime31;
    using System.Collections.Generic;

    public class AndroidPlatformRepairPaymentController : PlatformPaymentController {
        /// <summary>
        /// Guards the one-time GoogleIAB.init, so a later OnEnable only subscribes to the events
        /// again.
        /// </summary>
        bool Initialized;

        string currentProductId;

        /// <summary>
        /// Product entries from the server's payment list; their productId values are what the
        /// inventory query asks about.
        /// </summary>
        List<PaymentItem> myPaymentItems;

        GoogleSkuInfo currentSku;

        /// <summary>
        /// SKU details saved when the user confirms the restore dialog;
        /// consumePurchaseSucceededEvent reads price and currency from it, so it must be set before
        /// a consume completes.
        /// </summary>
        List<GoogleSkuInfo> currentSkuList;

        public AndroidPlatformRepairPaymentController() : base() {
        }

        /// <summary>
        /// Subscriptions are added on every enable and must match OnDisable one for one, or a
        /// handler would run twice after the object is enabled again.
        /// </summary>
        public override void OnEnable() {
            GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

            // The billingSupported or billingNotSupported event that follows init starts the rest
            // of the flow.
            if (!Initialized) {
                GoogleIAB.init(GlobalSetting.GooglePlayLicenseKey);
                GoogleIAB.setAutoVerifySignatures(true);
                Initialized = true;
            }
        }

        /// <summary>
        /// Removes exactly the handlers added in OnEnable.
        /// </summary>
        public override void OnDisable() {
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

        public override void OnApplicationQuit() {
            // Unbinds the billing service when the application quits.
            GoogleIAB.unbindService();
        }

        void billingSupportedEvent() {
            Debug.Log("Call billingSupportedEvent");



            // Asks the game server which products exist before the store inventory is queried.
            var request = new AndroidPaymentListApiRequest();
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataList<PaymentItem>>(
                success => {
                    myPaymentItems = success.GetApiResponse().Data.entry;
                    // Only the product ids go to queryInventory; its result arrives later in
                    // queryInventorySucceededEvent or queryInventoryFailedEvent.
                    var productIdList = myPaymentItems.Map(e => e.productId);
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                    GoogleIAB.queryInventory(productIdList.ToArray());
                },
                failed => {
                    // A failed product-list request ends the pass through the failure listener,
                    // without querying the store.
                    onPurchaseFailedListener();
                    return false;
                });
            request.Send();
        }

        void billingNotSupportedEvent(string error) {
            Debug.Log("Call billingNotSupportedEvent: " + error);
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            onPurchaseFailedListener();
        }

        void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
            Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
            Prime31.Utils.logObject(purchases);
            Prime31.Utils.logObject(skus);

            // Only purchases[0] is restored per pass; with two pending purchases the second is not
            // sent here.
            if (purchases.Count > 0) {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                    "確認",
                    "購入途中の情報が存在しますので、復元を開始します。",
                    () => {
                        // The SKU list is stored only when the user accepts the dialog, right
                        // before the purchase goes to the server.
                        currentSkuList = skus;
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                        sendSuccessRequest(purchases[0]);
                    });
            } else {
                // No pending purchase means nothing to repair, which counts as success.
                onPurchaseSuccessListener();
            }
        }

        void queryInventoryFailedEvent(string error) {
            Debug.Log("queryInventoryFailedEvent Error {0}".Formats(error));
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            onPurchaseFailedListener();
        }

        void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature) {
            // Only logs.
            Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
        }

        void purchaseSucceededEvent(GooglePurchase purchase) {
            Debug.Log("purchaseSucceededEvent: " + purchase);
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            // A fresh purchase goes through the same server verification and consume path as a
            // restored one.
            sendSuccessRequest(purchase);
        }

        void sendSuccessRequest(GooglePurchase purchase) {
            // Sends the purchase signature and original JSON to the server; on success the user
            // data is renewed and the product consumed, and the consume result comes back through
            // the consumePurchase events.
            var req = new AndroidPaymentFinishApiRequest(purchase.signature, purchase.originalJson);
            req.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>(
                success => {
                    ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.Renew(success.GetApiResponse().Data.entry);
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                    GoogleIAB.consumeProduct(purchase.productId);
                },
                failed => {
                    string errorCode = failed.GetApiResponse().Error;
                    // An already-purchased answer still consumes the product, so the store-side
                    // purchase is finished just as in the success path.
                    if (errorCode == AndroidPaymentFinishApiRequest.ErrorCodeAlreadyPurchased) {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                        GoogleIAB.consumeProduct(purchase.productId);
                    } else if (errorCode == AndroidPaymentFinishApiRequest.ErrorCodeProductNotFound) {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                            "エラー",
                            AndroidPaymentFinishApiRequest.ErrorWordProductNotFound.Formats(purchase.orderId),
                            () => {
                                onPurchaseFailedListener();
                            });
                    } else if (errorCode == AndroidPaymentFinishApiRequest.ErrorCodeOrderVerifyFailed) {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                            "エラー",
                            AndroidPaymentFinishApiRequest.ErrorWordOrderVerifyFailed,
                            () => {
                                onPurchaseFailedListener();
                            });
                    } else {
                        // Unrecognized server errors show both the order id and the raw error
                        // code.
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                            "エラー",
                            AndroidPaymentFinishApiRequest.ErrorWordOtherProblem.Formats(purchase.orderId, errorCode),
                            () => {
                                onPurchaseFailedListener();
                            });
                    }
                    return false;
                });
            req.Send();
        }

        void purchaseFailedEvent(string error, int code) {
            Debug.Log("purchaseFailedEvent: " + error + ", " + code);
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            // -1005 shows the cancel dialog and clears currentProductId without calling the
            // failure listener; 7 consumes currentProductId when one is set and otherwise fails;
            // any other code shows the code and fails after the dialog.
            switch (code) {
                case -1005:
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                        "購入キャンセル",
                        "購入がキャンセルされました。",
                        null);
                    currentProductId = null;
                    break;
                case 7:
                    if (currentProductId != null) {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                            "エラー",
                            "以前の購入が完了していないアイテムです。購入完了状態にします。",
                            () => {
                                // currentProductId is read when the dialog is accepted, not when
                                // it is opened.
                                GoogleIAB.consumeProduct(currentProductId);
                            });
                    } else {
                        onPurchaseFailedListener();
                    }
                    break;
                default:
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                        "エラー",
                        "購入に失敗しました。\n{0}".Formats(code),
                        () => {
                            onPurchaseFailedListener();
                        });
                    currentProductId = null;
                    break;
            }
        }

        void consumePurchaseSucceededEvent(GooglePurchase purchase) {
            Debug.Log("consumePurchaseSucceededEvent: {0} ".Formats(purchase.productId) + purchase);
            // Looks up the consumed product in the SKU list saved from the inventory query.
            var purchasedSku = currentSkuList.Find(l => l.productId == purchase.productId);
            // Converts micro units to a price, e.g. 120000000 micros gives 120.0.
            var price = purchasedSku.priceAmountMicros / 1000000.0;
            ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SendPaymentAction(purchase.productId, purchasedSku.priceCurrencyCode, price);

            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                "完了",
                "購入処理が完了しました。",
                () => {
                    onPurchaseSuccessListener();
                });
            // The success listener runs only after the user closes the completion dialog.
            currentProductId = null;
        }

        void consumePurchaseFailedEvent(string error) {
            // A failed consume hides the indicator and reports failure after the dialog is closed.
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
            Debug.Log("consumePurchaseFailedEvent: " + error);
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                "エラー",
                "アイテムの消費に失敗しました。 {0}".Formats(error),
                () => {
                    onPurchaseFailedListener();
                });
        }
    }
}
