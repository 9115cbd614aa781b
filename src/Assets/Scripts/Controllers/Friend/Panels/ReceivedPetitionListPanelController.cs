/*
 * Lists the friend petitions the player has received, newest first, as cells instantiated from
 * cellPrefab under cellContent. Render reads every petition from userFriendReceivedPetitionDao,
 * sorts them, clears the old cells and builds one cell per petition, passing SendApprove and
 * SendRefuse as the cell's button callbacks. Each callback opens a confirm popup, and only on
 * confirmation does friendService send the request; its success handler shows a dialog and calls
 * Render again, rebuilding the list from the DAO. Each entry point returns early until
 * componentInitialized is set.
 */
using UnityEngine;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Friend.Panels {
    public class ReceivedPetitionListPanelController : AbstractPanelController {
        public GameObject cellContent;
        public GameObject cellPrefab;

        public void Render() {
            // Before initialization this does nothing, so an early call leaves any existing cells
            // untouched.
            if (!componentInitialized) {
                return;
            }

            System.Collections.Generic.List<Selririx.Moefan.Models.Entities.UserFriendReceivedPetition> petitions = userFriendReceivedPetitionDao.SelectAll();
            // Comparing b to a sorts descending, e.g. times 10 and 20 give the order 20, 10;
            // List.Sort is unstable, so petitions with equal times may appear in any order.
            petitions.Sort(delegate(Selririx.Moefan.Models.Entities.UserFriendReceivedPetition a, Selririx.Moefan.Models.Entities.UserFriendReceivedPetition b) {
                return b.PetitionedTime.CompareTo(a.PetitionedTime);
            });

            RenderCells(petitions);
        }

        private void RenderCells(System.Collections.Generic.List<Selririx.Moefan.Models.Entities.UserFriendReceivedPetition> petitions) {
            // Destroy takes effect at the end of the frame, so for that frame the old and new
            // cells sit under cellContent together.
            this.ResetCells();

            foreach (Selririx.Moefan.Models.Entities.UserFriendReceivedPetition petition in petitions) {
                GameObject obj = Instantiate(cellPrefab);
                cellContent.AppendChild(obj, false);
                ReceivedPetitionCellController controller = obj.GetComponent<ReceivedPetitionCellController>();
                controller.Initialize(petition, SendApprove, SendRefuse);
                controller.Render();
                controller.userMonsterCellController.DetailEnable = true;
            }
        }

        private void SendApprove(Selririx.Moefan.Models.Entities.UserFriendReceivedPetition petition) {
            if (!componentInitialized) {
                return;
            }

            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenConfirmPopupWindow(
                Selririx.Moefan.Views.UI.PopupWindow.PopupWindowStyle.Normal,
                "確認",
                string.Format("{0}さんのフレンド申請を承認しますか？", petition.user.nickname),
                delegate {
                    System.Action<Selririx.Moefan.Models.Entities.UserFriend> handler = (f => {
                        Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                            "確認",
                            string.Format("{0}さんとフレンドになりました", f.user.nickname),
                            null
                        );
                        Render();
                    });

                    // Returns false for the petition-not-found code after showing its own dialog
                    // and rebuilding the list; any other code returns true without being handled
                    // here.
                    System.Func<string, bool> handleError = (e => {
                        if (e == Selririx.Moefan.Data.Api.UserFriendPetitionApploveApiRequest.ErrorCodePetitionNotFound) {
                            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                                "確認",
                                "フレンド申請が見つかりませんでした",
                                null
                            );
                            Render();
                            return false;
                        }

                        return true;
                    });

                    friendService.SendApplove(petition, handler, handleError);
                },
                null,
                true
            );
        }

        private void SendRefuse(Selririx.Moefan.Models.Entities.UserFriendReceivedPetition petition) {
            if (!componentInitialized) {
                return;
            }

            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenConfirmPopupWindow(
                Selririx.Moefan.Views.UI.PopupWindow.PopupWindowStyle.Normal,
                "確認",
                string.Format("{0}さんのフレンド申請を拒否しますか？", petition.user.nickname),
                delegate {
                    // Unlike approval, refusal passes no error handler, and its dialog does not
                    // name the user.
                    System.Action<Selririx.Moefan.Models.Entities.UserFriendReceivedPetition> handler = (p => {
                        Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                            "確認",
                            "拒否しました",
                            null
                        );
                        Render();
                    });

                    friendService.SendRefuse(petition, handler);
                },
                null,
                true
            );
        }

        private void ResetCells() {
            // Iterating a Transform visits only its direct children, whose own children go with
            // them; because Destroy is deferred, the hierarchy does not change during this loop.
            foreach (Transform transform in cellContent.transform) {
                Destroy(transform.gameObject);
            }
        }
    }
}
