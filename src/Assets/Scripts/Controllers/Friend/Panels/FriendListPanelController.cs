/*
 * Lists the current user's friends newest first under a count-against-limit header, and handles
 * removing a friend. Each cell gets SendRemove as its remove callback; after the user confirms and
 * FriendService calls back, the panel shows a dialog and calls Render again, which reloads the
 * list from the DAO and rebuilds every cell.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Friend.Panels {
    public class FriendListPanelController : AbstractPanelController {
        public Text headerText;
        public GameObject cellContent;
        public GameObject cellPrefab;

        public void Render() {
            if (!componentInitialized) {
                return;
            }

            System.Collections.Generic.List<Selririx.Moefan.Models.Entities.UserFriend> friends = userFriendDao.SelectAll();
            // Sorts by FormedTime descending, so the friendship formed most recently comes first.
            friends.Sort(delegate(Selririx.Moefan.Models.Entities.UserFriend a, Selririx.Moefan.Models.Entities.UserFriend b) {
                return b.FormedTime.CompareTo(a.FormedTime);
            });

            Selririx.Moefan.Models.Entities.User user = Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.UserDataManager>.Instance.CurrentUser;
            // The limit comes from the current user's level data, so it is read again on every
            // render.
            int max = user.currentLevel.maxFriendCount;
            RenderHeader(friends.Count, max);

            RenderCells(friends);
        }

        private void RenderHeader(int count, int max) {
            // Both numbers are right-aligned to width three; 7 friends out of 50 shows as "  7 /
            // 50".
            headerText.text = string.Format("{0,3} / {1,3}", count, max);
        }

        private void RenderCells(System.Collections.Generic.List<Selririx.Moefan.Models.Entities.UserFriend> friends) {
            // Previous cells are destroyed before rebuilding, so re-rendering after a removal does
            // not leave the removed friend's row behind.
            this.ResetCells();

            foreach (Selririx.Moefan.Models.Entities.UserFriend friend in friends) {
                GameObject obj = Instantiate(cellPrefab);
                cellContent.AppendChild(obj, false);
                FriendCellController controller = obj.GetComponent<FriendCellController>();
                controller.Initialize(friend, SendRemove);
                controller.Render();
                controller.userMonsterCellController.DetailEnable = true;
            }
        }

        private void SendRemove(Selririx.Moefan.Models.Entities.UserFriend friend) {
            if (!componentInitialized) {
                return;
            }

            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenConfirmPopupWindow(
                Selririx.Moefan.Views.UI.PopupWindow.PopupWindowStyle.Normal,
                "確認",
                string.Format("{0}さんのフレンド登録を解除しますか？", friend.user.nickname),
                delegate {
                    System.Action<Selririx.Moefan.Models.Entities.UserFriend> handler = (p => {
                        Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                            "確認",
                            "解除しました",
                            null
                        );
                        Render();
                    });

                    // This call is made only from the confirm delegate; cancelling the popup sends
                    // nothing.
                    friendService.SendRemove(friend, handler);
                },
                null,
                true
            );
        }

        private void ResetCells() {
            foreach (Transform transform in cellContent.transform) {
                Destroy(transform.gameObject);
            }
        }
    }
}
