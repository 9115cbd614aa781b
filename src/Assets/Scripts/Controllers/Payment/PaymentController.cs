/*
 * Hosts the purchase list window. Awake builds an AndroidPlatformPaymentController with the list
 * container and item prefab and forwards its success and failure callbacks to this window's public
 * listeners. Awake blocks the Android back key until the product list has loaded; then, if
 * configuration allows it, a Tapjoy offer wall entry is added to the list and the back key is
 * pointed at closing the window. Unity calls Awake before OnEnable, so the controller already
 * exists when the enable, disable and quit calls are forwarded to it.
 */
namespace Selririx.Moefan.Controllers.Payment {
    using System;
    using Selririx.Framework;
    using Selririx.Moefan.Controllers.Common.GlobalMenu;
    using UnityEngine;
    using UnityEngine.UI;
    using Selririx.Moefan.Data.Api;
    using Models.Entities;
    using Utils;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Utils.Extensions;
    using AndroidPayment = Moefan.Controllers.Payment.AndroidPlatformPaymentController;
    using Data.Dao;

    public class PaymentController : OverlayWindowContentController
    {

        public Action onPurchaseSuccessListener = () => {};

        public Action onPurchaseFailedListener = () => {};

        public Action onCloseListener = () => {};

        public GameObject paymentListContainerObject;

        public GameObject paymentItemPrefab;

        public GameObject tapjoyItemPrefab;

        ConfigurationDao configurationDao;

        public PlatformPaymentController controller;

        void Awake () {
            configurationDao = new ConfigurationDao();
            // The controller is a plain class, so this window must pass Unity lifecycle calls on
            // to it.
            controller = new AndroidPayment(paymentListContainerObject, paymentItemPrefab);
            controller.onPurchaseSuccessListener += OnPurchaseSuccess;
            controller.onPurchaseFailedListener += OnPurchaseFailed;
            controller.onPurchaseListLoaded += OnPurchaseListLoaded;
            // Blocks the back key while the list loads; OnPurchaseListLoaded unblocks it.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.BlockBackKeyAction();
        }

        public void OnClose() {
            // Removes the first back key action, then closes; the back key action itself calls
            // DoOnClose directly.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            DoOnClose();
        }

        public void DoOnClose() {
            onCloseListener();
            Close();
        }

        void OnPurchaseListLoaded() {
            var configuration = configurationDao.LoadOrException();
            // Adds the offer wall entry only when the stored configuration enables it.
            if (configuration.tapjoyOfferWallActive) {
                var instance = GameObject.Instantiate(tapjoyItemPrefab) as GameObject;
                // worldPositionStays is false, so the instance keeps the prefab's local layout
                // inside the list container.
                instance.transform.SetParent(paymentListContainerObject.transform, false);
                var button = instance.GetComponent<Button>();
                button.onClick.AddListener(() => {
                    ApplicationSelririxMonoBehaviour<TapjoyPlacementManager>.Instance.ShowPlacement(
                        TapjoyPlacementManager.PlacementNames.OfferWall,
                        () => {
                            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "情報の取得に失敗しました。");
                        });
                });
            }
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.UnblockBackKeyAction();
            // Registered only once the list is loaded, so the back key closes the window only
            // after that point.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
                DoOnClose();
            });
        }

        void OnPurchaseSuccess() {
            onPurchaseSuccessListener();
        }

        void OnPurchaseFailed() {
            onPurchaseFailedListener();
        }

        void OnEnable() {
            controller.OnEnable();
        }

        void OnDisable() {
            controller.OnDisable();
        }

        void OnApplicationQuit() {
            controller.OnApplicationQuit();
        }

    }
}
