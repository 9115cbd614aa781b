/*
 * Runs the dialog shown when the monster stock is full. It offers to extend the stock with stones,
 * to open the enhancement scene, or to open the monster list in sell mode. Awake caches the tween
 * player and builds the ConfigurationDao that it shares with UserMaxMonsterStockExtendService.
 * Open blocks the Android back key, and each of the three button paths unblocks it before leaving.
 * Extending reads the configured price, step and limit and the user's wallet, then chains the
 * confirm, shortage and completion popups; onExtended is called only when the completion dialog's
 * callback fires.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Views.UI.PopupWindow;
using System;

namespace Selririx.Moefan.Controllers.Common.Overlay {
    public class OverMaxMonsterStockWindowController : OverlayWindowContentController {
        public Text description;

        private BasicTweenPlayer tweenPlayer;

        private UserMaxMonsterStockExtendService userMaxMonsterStockExtendService;

        private System.Action onExtended;

        private ConfigurationDao configurationDao;

        /* method */

        private void Awake() {
            tweenPlayer = GetComponent<BasicTweenPlayer>();
            configurationDao = new ConfigurationDao();
            userMaxMonsterStockExtendService = new UserMaxMonsterStockExtendService(configurationDao);
        }

        /// <summary>
        /// The context text is inserted into the first sentence of the fixed message.
        /// </summary>
        public void SetContextName(string context) {
            description.text = string.Format("キャラクター枠が一杯のため、{0}。\nキャラクター枠を拡張するか、キャラクターを整理してください。", context);
        }

        public void Open(System.Action onExtended) {
            AndroidBackKeyManager.Instance.BlockBackKeyAction();
            this.onExtended = onExtended;
            tweenPlayer.Play("FadeIn", null);
        }

        /* button */

        public void ExtendMaxMonster() {
            ExtendMaxMonsterStock();
        }

        public void GoToEnhancement() {
            AndroidBackKeyManager.Instance.UnblockBackKeyAction();
            SceneManager.Instance.Load(SceneNames.EnhancementMonster);
            Close();
        }

        public void GoToSellMonster() {
            AndroidBackKeyManager.Instance.UnblockBackKeyAction();
            // Stores the sell mode in memory storage under this key before the scene loads, so
            // whatever reads it afterwards must use the same key string.
            MemoryStorageManager.Instance.Save<InitMode>("MonsterList.InitMode", InitMode.Sell);
            SceneManager.Instance.Load(SceneNames.MonsterList);
            Close();
        }

        private void ExtendMaxMonsterStock() {
            AndroidBackKeyManager.Instance.UnblockBackKeyAction();
            var user = UserDataManager.Instance.CurrentUser;
            var configuration = configurationDao.LoadOrException(null);
            int stone = configuration.extendMaxMonsterStockStone;
            long userStone = user.wallet.GetTotal();
            int currentStockCount = user.maxMonsterStockCount;

            // At or above the configured limit, no extension is offered; only an info dialog with
            // an empty callback appears.
            if (currentStockCount >= configuration.limitMaxMonsterStock) {
                GlobalMenuManager.Instance.OpenDialogPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "これ以上拡張できません", () => { });
                return;
            }

            // Placeholders are {0} owned stones, {1} required stones, {2} current stock and {3}
            // stock after one extension; 100 stock with a step of 5 shows 100 → 105.
            string message = string.Format("魔鉱石を使ってキャラクター枠を拡張しますか？\n\nキャラクター枠：{2} → {3}\n\n所持魔鉱石：{0}\n必要魔鉱石：{1}\n",
                userStone, stone, currentStockCount, currentStockCount + configuration.extendMaxMonsterStockCount);
            // Closes this window before the confirm popup opens; the lambdas below still use
            // values and fields captured from this instance.
            Close();
            GlobalMenuManager.Instance.OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", message, () => {
                // The stone check runs after the player confirms, using totals read before the
                // popup opened; a price of 50 with 30 owned leads to the purchase prompt instead
                // of extending.
                if (stone > userStone) {
                    GlobalMenuManager.Instance.OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "魔鉱石が足りません。購入しますか？", () => {
                        // The payment window's second callback loads the Title scene; the first
                        // callback does nothing.
                        GlobalMenuManager.Instance.OpenPaymentWindow(() => { }, () => {
                            SceneManager.Instance.Load(SceneNames.Title);
                        }, null);
                    }, null, true);
                    return;
                }
                // Extend hands back before and after user snapshots, and the completion text shows
                // the stock count change between them.
                userMaxMonsterStockExtendService.Extend((beforeUser, afterUser) => {
                    string completeMessage = string.Format("拡張しました\n\n{0} → {1}", beforeUser.maxMonsterStockCount, afterUser.maxMonsterStockCount);
                    GlobalMenuManager.Instance.OpenDialogPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "完了", completeMessage, () => {
                        onExtended();
                    });
                });
            }, null, true);
        }

        /// <summary>
        /// Value saved under "MonsterList.InitMode" by GoToSellMonster.
        /// </summary>
        public enum InitMode {
            Sell,
        }
    }
}
