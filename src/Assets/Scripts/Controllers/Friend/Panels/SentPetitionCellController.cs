/*
 * Cell for one sent friend petition. Initialize shows the petition's user through SetUser and
 * makes the cancel button pass the whole petition, not just its user, to onCancel. The caller then
 * calls Render.
 */
using System;
using UnityEngine.UI;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Friend.Panels {
    // 送信したフレンド申請のセル: 取消ボタンで onCancel を呼ぶ
    public class SentPetitionCellController : SimpleUserCellController {
        public Button cancelButton;

        public void Initialize(UserFriendSentPetition petition, Action<UserFriendSentPetition> onCancel) {
            SetUser(petition.user);

            cancelButton.onClick.AddListener(
                delegate {
                    onCancel(petition);
                }
            );
        }
    }
}
