/*
 * Hosts the purchase repair window. Awake creates an AndroidPlatformRepairPaymentController and
 * forwards its success and failure callbacks to this window's public listeners. Unity's enable,
 * disable and quit calls are forwarded to the controller, which starts its billing flow when
 * enabled.
 */
namespace Selririx.Moefan.Controllers.Payment {
    using System;
    using Selririx.Framework;
    using Selririx.Moefan.Controllers.Common.GlobalMenu;
    using Selririx.Moefan.Data.Dao;
    using AndroidPayment = Moefan.Controllers.Payment.AndroidPlatformRepairPaymentController;

    public class RepairPaymentController : OverlayWindowContentController {
        public Action onPurchaseSuccessListener = () => {};

        public Action onPurchaseFailedListener = () => {};

        public Action onCloseListener = () => {};

        public PlatformPaymentController controller;

        ConfigurationDao configurationDao;
        void Awake () {
            configurationDao = new ConfigurationDao();
            // Awake runs before OnEnable, so the controller exists when OnEnable forwards to it.
            controller = new AndroidPayment();
            controller.onPurchaseSuccessListener += OnPurchaseSuccess;
            controller.onPurchaseFailedListener += OnPurchaseFailed;
        }

        /// <summary>
        /// Calls the close listener before closing the window.
        /// </summary>
        public void OnClose() {
            onCloseListener();
            Close();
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
