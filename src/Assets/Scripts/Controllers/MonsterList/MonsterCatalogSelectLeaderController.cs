/*
 * Handles choosing a new leader ("推し娘") from the catalog list. Show disables cells that cannot
 * become leader and clears marks. Taps keep a single selected cell and enable the exec button.
 * OnSettingExec sends a setting request for that monster. On success it renews the current user
 * and refreshes the cell's marks. Before the tutorial is finished it calls the finish callback
 * directly. Afterwards it blocks the back key and shows a confirmation popup. The popup's OK
 * unblocks the back key, hides this panel and then calls the callback.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.UI.PopupWindow;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList
{
    public class MonsterCatalogSelectLeaderController : SelririxMonoBehaviour
    {
        public Button execButton;

        public GameObject popupWindowChangeLeaderPrefab;

        private UserMonsterListController userMonsterListController;

        /// <summary>
        /// At most one cell is selected. Null means nothing is chosen, and the exec button stays
        /// disabled.
        /// </summary>
        private UserMonsterCellController selectedCell;

        private Action onFinish;

        public void Show(UserMonsterListController userMonsterListController, Action onFinish)
        {
            gameObject.SetActive(true);
            this.userMonsterListController = userMonsterListController;
            this.onFinish = onFinish;

            // Stays disabled until a valid cell is tapped.
            execButton.interactable = false;

            this.userMonsterListController.Cells.ForEach(l =>
            {
                // Only turns selection off and never on, so Hide is what sets SelectEnable back to
                // true on every cell.
                if (!CanSelectLeaderMonter(l.WrappedUserMonster))
                {
                    l.SelectEnable = false;
                }

                l.Selected = false;
                l.Checked = false;
            });
        }

        public void Hide()
        {
            // The null check lets Hide run twice. The popup OK handler hides first, and the
            // catalog's finish callback calls Hide again through ResetCatalogMode.
            if (this.userMonsterListController != null)
            {
                userMonsterListController.Cells.ForEach(l =>
                {
                    l.SelectEnable = true;
                    l.Selected = false;
                    l.Checked = false;
                });
            }
            this.userMonsterListController = null;

            selectedCell = null;
            execButton.interactable = false;

            gameObject.SetActive(false);
        }

        public void OnCellTap(UserMonsterCellController cellController)
        {
            if (!CanSelectLeaderMonter(cellController.WrappedUserMonster)) { return; }
            // Tapping the selected cell again leaves it selected. There is no deselect.
            if (selectedCell == cellController) { return; }

            if (selectedCell != null)
            {
                selectedCell.Selected = false;
            }
            cellController.Selected = true;
            selectedCell = cellController;
            UpdateView();
        }

        private void UpdateView()
        {
            execButton.interactable = selectedCell != null;
        }

        // 通常カテゴリで、リーダーでないものが推し娘になれる
        private bool CanSelectLeaderMonter(WrappedUserMonster wrappedUserMonster)
        {
            // Both conditions must hold, so the current leader cannot be picked again.
            return wrappedUserMonster.Monster.GetCategory() == Monster.Category.Normal
                   && !UserDataManager.Instance.CurrentUser.isLeaderMonster(wrappedUserMonster.UserMonster.id);
        }

        public void OnSettingExec()
        {
            if (selectedCell == null) { return; }

            // Sends the selected monster's id, true, and its current protection value unchanged.
            MonsterChangeSettingApiRequest request =
                new MonsterChangeSettingApiRequest(selectedCell.WrappedUserMonster.UserMonster.id, true,
                    selectedCell.WrappedUserMonster.UserMonster.protection);

            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<User>>((r) =>
            {
                // The response's user entry replaces the current user, so isLeaderMonster and the
                // marks reflect the new leader.
                UserDataManager.Instance.Renew(r.GetApiResponse().Data.entry);

                // マークを表示するセルなら表記を更新する
                if (selectedCell.MarkableProtect || selectedCell.MarkableFavorite)
                {
                    selectedCell.UpdateMark();
                }

                OnFinish();
            }, null, null);
            request.Send();
        }

        private void OnFinish()
        {
            // チュートリアル中は完了処理だけ行う
            if (!UserDataManager.Instance.CurrentUser.IsFinishTutorial())
            {
                if (onFinish != null)
                {
                    onFinish();
                }
                return;
            }

            // チュートリアル完了後は確認ダイアログを表示する

            // 戻れないようにする
            AndroidBackKeyManager.Instance.BlockBackKeyAction();

            // ポップアップを開く
            PopupWindowView popup = GlobalMenuManager.Instance.OpenPopupWindow();
            popup.Initialize("確認", popupView =>
            {
                // The popup body reads selectedCell, which is still set because Hide, which clears
                // it, runs only in the OK handler.
                GameObject prefab = Instantiate(popupWindowChangeLeaderPrefab);
                ChangeLeaderMonsterPopupWindowController popupWindowMonsterDetailController =
                 prefab.GetComponent<ChangeLeaderMonsterPopupWindowController>();
                popupWindowMonsterDetailController.SetMonster(selectedCell.WrappedUserMonster);

                return prefab;
            });
            popup.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (a, b) =>
            {
                // ポップアップを閉じて、ロックを外す
                AndroidBackKeyManager.Instance.UnblockBackKeyAction();

                popup.Dismiss();

                Hide();

                if (onFinish != null)
                {
                    onFinish();
                }
            }));

            popup.Show(true);
        }
    }
}
