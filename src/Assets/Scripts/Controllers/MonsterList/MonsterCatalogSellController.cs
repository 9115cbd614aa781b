/*
 * Runs the sell mode of the monster list, in which the player picks up to a fixed number of
 * monsters and sells them for gold. Show marks unsellable cells as not selectable and starts an
 * empty selection. OnCellTap toggles cells in and out of that selection and keeps the numbers
 * shown on the cells in order. OnSellExec opens a confirm overlay, and its confirm callback leads
 * to OnSellCommit. That method sends the sell request, deletes the sold monsters from local
 * storage, refreshes the user and ends through Hide and the caller's callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class MonsterCatalogSellController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Upper bound on how many cells sellTargets may hold; OnCellTap refuses to add past it,
        /// and UpdateView shows it as the maximum.
        /// </summary>
        private int MaxSellCount = 10;

        public UnityEngine.UI.Text sellGoldText;
        public UnityEngine.UI.Text haveGoldText;
        public UnityEngine.UI.Text currentSellTargetCountText;
        public UnityEngine.UI.Text maxSellTargetCountText;
        public GameObject confirmWindowPrefab;

        private UserMonsterListController userMonsterListController;
        /// <summary>
        /// Selected cells in tap order; a cell's index plus one is the number shown on it, so
        /// removals must be followed by renumbering.
        /// </summary>
        private List<UserMonsterCellController> sellTargets;
        /// <summary>
        /// Caller's callback, run only after a sell request succeeds, never on cancel or Hide
        /// alone.
        /// </summary>
        private Action onFinish;

        public MonsterCatalogSellController() : base()
        {
        }

        /// <summary>
        /// 表示する
        /// </summary>
        /// <param name="userMonsterListController">モンスター一覧画面Controller</param>
        /// <param name="onFinish">売却成功時処理</param>
        public void Show(UserMonsterListController userMonsterListController, Action onFinish)
        {
            gameObject.SetActive(true);

            this.userMonsterListController = userMonsterListController;
            this.onFinish = onFinish;

            // 売却できないキャラはタップを無効に
            this.userMonsterListController.Cells.ForEach(l => {
                // Only unsellable cells are switched off here; sellable cells keep whatever
                // SelectEnable they already had, and Hide is what turns every cell back on.
                if (!CanSell(l.WrappedUserMonster))
                {
                    l.SelectEnable = false;
                }
                l.Selected = false;
                l.Checked = false;
            });

            // A new list per Show means no selection carries over from a previous session.
            sellTargets = new List<UserMonsterCellController>();

            UpdateView();
        }

        /// <summary>
        /// 非表示にする
        /// </summary>
        public void Hide()
        {
            // Hide can run before any Show, when there is no list controller to reset.
            if (userMonsterListController != null)
            {
                // 全キャラのタップを有効に戻す
                userMonsterListController.Cells.ForEach(l =>
                {
                    l.SelectEnable = true;
                    l.Selected = false;
                    l.Checked = false;
                });
            }

            userMonsterListController = null;
            sellTargets = new List<UserMonsterCellController>();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// セルがタップされた時
        /// </summary>
        /// <param name="cellController">タップされたセル</param>
        public void OnCellTap(UserMonsterCellController cellController)
        {
            // Unsellable cells are ignored even if a tap reaches them.
            if (!CanSell(cellController.WrappedUserMonster))
            {
                return;
            }

            // すでに選択されている場合選択解除
            var selected = sellTargets.Find(s => s == cellController);

            // 売却対象を切り替え
            if (selected != null)
            {
                sellTargets.Remove(selected);

                cellController.NumberChecked = false;
                // The deselected cell gets the count after removal, with NumberChecked turned off.
                cellController.SetNumber(sellTargets.Count);

                // Renumbers the remaining cells to close the gap: with A=1, B=2 and C=3, removing
                // B leaves A=1 and C=2.
                for (int i = 0; i < sellTargets.Count; i++)
                {
                    sellTargets[i].SetNumber(i + 1);
                }
            }
            else
            {
                // 売却数が上限を超えているかチェック
                if (sellTargets.Count >= MaxSellCount)
                {
                    GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "これ以上選択できません。", null);
                }
                else
                {
                    sellTargets.Add(cellController);
                    cellController.NumberChecked = true;
                    cellController.SetNumber(sellTargets.Count);
                }
            }

            UpdateView();
        }

        /// <summary>
        /// 売却実行ボタン押下時
        /// </summary>
        public void OnSellExec()
        {
            if (sellTargets.Count > 0)
            {
                var overlay = GlobalMenuManager.Instance.OpenOverlay<MonsterSellConfirmOverlayWindowController>(confirmWindowPrefab);

                // 一覧上の所持キャラ
                var userMonsters = userMonsterListController.Cells.Map(l => l.WrappedUserMonster.UserMonster);

                // Both callbacks drop the first back-key action before closing, which balances the
                // PushBackKeyAction below; the confirm path then commits the sale.
                overlay.Initialize(sellTargets, CalcSellGold(), userMonsters, () =>
                {
                    // 先頭のハードウェアキー制御をクリア
                    AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();

                    //　オーバーレイを閉じる
                    overlay.Close();

                    OnSellCommit();
                },
                () =>
                {
                    // 先頭のハードウェアキー制御をクリア
                    AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();

                    // オーバーレイを閉じる
                    overlay.Close();
                });

                // 確認ダイアログ表示中にハードウェアキーが押された場合、確認ダイアログを閉じる
                AndroidBackKeyManager.Instance.PushBackKeyAction(overlay.Close);
            }
            else
            {
                GlobalMenuManager.Instance.OpenAlertPopupWindow("エラー", "売却するキャラクターが選択されていません。", null);
            }
        }

        /// <summary>
        /// 売却実行時
        /// </summary>
        public void OnSellCommit()
        {
            // The request carries the current gold, the total from CalcSellGold and the ids of
            // every selected monster.
            var monsterSellApi = new MonsterSellApiRequest(UserDataManager.Instance.CurrentUser.gold, CalcSellGold(), sellTargets.Map(s => StructUtil.Wrap(s.WrappedUserMonster.UserMonster.id)));
            monsterSellApi.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<MonsterSellResult>>(r =>
            {
                var responseData = r.GetApiResponse().Data.entry;

                var userMonsterDao = new UserMonsterDao();

                var userMonsters = userMonsterDao.SelectAll();

                // Filters the stored list by the selected ids, so it must run before OnFinish,
                // because Hide inside it replaces sellTargets with an empty list.
                userMonsters.RemoveAll(item => sellTargets.Exists(s => s.WrappedUserMonster.UserMonster.id == item.id));

                userMonsterDao.Save(userMonsters);

                // The user record from the response replaces the local one, so later gold readings
                // reflect the sale.
                UserDataManager.Instance.Renew(responseData.user);
                // 売却完了後の処理
                OnFinish();
            }, null, null);
            monsterSellApi.Send();
        }

        /// <summary>
        /// 売却終了したとき
        /// </summary>
        private void OnFinish()
        {
            // Hide runs first, so the list is reset before the caller's callback reacts to the
            // sale.
            Hide();

            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// 売却可否
        /// </summary>
        private bool CanSell(WrappedUserMonster wrappedUserMonster)
        {
            // リーダーを売却できない
            var isLeader = wrappedUserMonster.UserMonster.id == UserDataManager.Instance.CurrentUser.leaderUserMonsterId;

            // 保護されたキャラを売却できない
            bool isProtection = wrappedUserMonster.UserMonster.protection;

            // A monster is sellable only if it is neither the current leader nor protected.
            return !isLeader && !isProtection;
        }

        #region Utility

        /// <summary>
        /// 売却で得られる金額を計算する
        /// </summary>
        /// <returns>売却金額</returns>
        private long CalcSellGold()
        {
            long sellGold = 0;

            // Sums each target's SellGold; an empty selection gives 0, and 100, 250 and 50 give
            // 400.
            sellTargets.ForEach(s =>
            {
                sellGold += s.WrappedUserMonster.SellGold;
            });

            return sellGold;
        }

        /// <summary>
        /// Viewの表示を更新する
        /// </summary>
        private void UpdateView()
        {
            // Called after every selection change so the total, held gold and counts shown on
            // screen stay in step with sellTargets.
            sellGoldText.text = NumberUtil.ToStringWithComma(CalcSellGold());
            haveGoldText.text = NumberUtil.ToStringWithComma(UserDataManager.Instance.CurrentUser.DisplayableGold);
            currentSellTargetCountText.text = "{0}".Formats(sellTargets.Count);
            maxSellTargetCountText.text = "{0}".Formats(MaxSellCount);
        }

        #endregion
    }
}
