/*
 * Common base for platform billing controllers, used by window controllers that are
 * MonoBehaviours. Its three callbacks start as empty lambdas so they can be invoked without null
 * checks. Its virtual lifecycle methods do nothing until a subclass overrides them, and the owning
 * window forwards Unity's calls to them.
 */
namespace Selririx.Moefan.Controllers.Payment {
    using Data.Api;
    using Selririx.Moefan.Managers;
    using Models.Entities;
    using Prime31;
    using System;

    /// <summary>
    /// プラットフォーム毎に課金周りの実装を切り替え可能な抽象プラットフォーム課金管理ロジック
    /// </summary>
    public class PlatformPaymentController {
        /// <summary>
        /// Owners attach with +=, and the empty default stays in the chain.
        /// </summary>
        public Action onPurchaseListLoaded = () => {};

        public Action onPurchaseSuccessListener = () => {};

        public Action onPurchaseFailedListener = () => {};

        public PlatformPaymentController() : base() {

        }

        /// <summary>
        /// GameObject.OnEnableの代替メソッド。enable/Disableのタイミング制御が必要な場合に使う
        /// </summary>
        public virtual void OnEnable() {
        }

        /// <summary>
        /// GameObject.OnDisableの代替メソッド。enable/Disableのタイミング制御が必要な場合に使う
        /// </summary>
        public virtual void OnDisable() {
        }

        /// <summary>
        /// GameObject.OnApplicationQuitの代替メソッド.終了処理を登録
        /// </summary>
        public virtual void OnApplicationQuit() {
        }
    }
}
