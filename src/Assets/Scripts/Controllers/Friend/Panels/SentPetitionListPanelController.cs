/*
 * Lists the friend petitions the player has sent. Render reads them from
 * userFriendSentPetitionDao, sorts them newest first and rebuilds one SentPetitionCellController
 * per petition under cellContent. A cell's cancel button calls SendCancel, which opens a confirm
 * popup and, on confirmation, passes the petition to friendService.Cancel. Its callback shows a
 * done dialog and calls Render again, so the list is reread from the DAO.
 */
using UnityEngine;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Friend.Panels {
    public class SentPetitionListPanelController : AbstractPanelController {
        public GameObject cellContent;
        public GameObject cellPrefab;

        public void Render() {
            // Nothing is drawn until the base panel reports its components ready, so an early call
            // is a silent no-op.
            if (!componentInitialized) {
                return;
            }

            System.Collections.Generic.List<Selririx.Moefan.Models.Entities.UserFriendSentPetition> petitions = userFriendSentPetitionDao.SelectAll();
            petitions.Sort(delegate(Selririx.Moefan.Models.Entities.UserFriendSentPetition a, Selririx.Moefan.Models.Entities.UserFriendSentPetition b) {
                // Comparing b to a gives descending order: a petition sent at 12:00 is listed
                // before one sent at 09:00.
                return b.PetitionedTime.CompareTo(a.PetitionedTime);
            });

            RenderCells(petitions);
        }

        private void RenderCells(System.Collections.Generic.List<Selririx.Moefan.Models.Entities.UserFriendSentPetition> petitions) {
            // Existing cells are removed first, so repeated Render calls replace the list instead
            // of stacking duplicates.
            this.ResetCells();

            foreach (Selririx.Moefan.Models.Entities.UserFriendSentPetition petition in petitions) {
                GameObject obj = Instantiate(cellPrefab);
                cellContent.AppendChild(obj, false);
                SentPetitionCellController controller = obj.GetComponent<SentPetitionCellController>();
                // Each cell's cancel button routes back into SendCancel on this panel with its own
                // petition.
                controller.Initialize(petition, SendCancel);
                controller.Render();
                // Set after the cell's Render, which configures the same monster cell.
                controller.userMonsterCellController.DetailEnable = true;
            }
        }

        private void SendCancel(Selririx.Moefan.Models.Entities.UserFriendSentPetition petition) {
            // The same readiness guard as Render: a tap before initialization opens no popup.
            if (!componentInitialized) {
                return;
            }

            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenConfirmPopupWindow(
                Selririx.Moefan.Views.UI.PopupWindow.PopupWindowStyle.Normal,
                "確認",
                string.Format("{0}さんへのフレンド申請を取り消しますか？", petition.user.nickname),
                delegate {
                    System.Action<Selririx.Moefan.Models.Entities.UserFriendSentPetition> handler = (p => {
                        Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                            "確認",
                            "取り消しました",
                            null
                        );
                        Render();
                    });

                    // The redraw lives in the callback, so the list is reread only after
                    // friendService invokes it, not right after the request is sent.
                    friendService.Cancel(petition, handler);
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
