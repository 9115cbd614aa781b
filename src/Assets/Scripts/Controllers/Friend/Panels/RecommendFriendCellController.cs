/*
 * Cell for one recommended user. Initialize loads the user through SetUser and wires the petition
 * button to pass that same user to onPetition. The owner still has to call Render to draw it.
 */
using System;
using UnityEngine.UI;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Friend.Panels {
    // おすすめフレンドのセル: 申請ボタンで onPetition を呼ぶ
    public class RecommendFriendCellController : SimpleUserCellController {
        public Button petitionButton;

        public void Initialize(SimpleUser user, Action<SimpleUser> onPetition) {
            SetUser(user);

            petitionButton.onClick.AddListener(
                delegate {
                    onPetition(user);
                }
            );
        }
    }
}
