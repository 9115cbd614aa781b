/*
 * Sets up one received friend-petition cell: SetUser shows the petitioner, then the approve and
 * refuse buttons are wired to callbacks that receive this cell's petition.
 */
using System;
using UnityEngine.UI;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Friend.Panels {
    // 受信したフレンド申請のセル: 承認・拒否ボタン
    public class ReceivedPetitionCellController : SimpleUserCellController {
        public Button approveButton;
        public Button refuseButton;

        public void Initialize(UserFriendReceivedPetition petition, Action<UserFriendReceivedPetition> onApprove, Action<UserFriendReceivedPetition> onRefuse) {
            SetUser(petition.user);

            // Listeners are added and never removed, so calling Initialize twice on one cell makes
            // each click fire its callback twice.
            approveButton.onClick.AddListener(
                delegate {
                    onApprove(petition);
                }
            );
            refuseButton.onClick.AddListener(
                delegate {
                    onRefuse(petition);
                }
            );
        }
    }
}
