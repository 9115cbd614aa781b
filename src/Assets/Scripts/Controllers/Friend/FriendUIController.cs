/*
 * Drives the friend screen's tab bar: four buttons switch between four panels, and ChangeTab keeps
 * the header texts, button states and panel visibility in step. Dependencies arrive through
 * InitializeComponent, which forwards the same DAOs and service to every panel, and the button
 * listeners are attached in Start. After a ChangeTab call, only one panel is active and rendered,
 * and its tab button is the only one left non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Friend {
    public class FriendUIController : Selririx.Framework.SelririxMonoBehaviour {
        /// <summary>
        /// Each value has a matching button, panel and case in ChangeTab, so adding a tab means
        /// adding all three.
        /// </summary>
        public enum Tab {
            FriendList,
            SentPetitionList,
            ReceivedPetitionList,
            FriendAdd,
        }

        public Text SubText;
        public Text description;

        public Button friendListTabButton;
        public Button sentPetitionListTabButton;
        public Button receivedPetitionListTabButton;
        public Button friendAddTabButton;

        public Panels.FriendListPanelController friendListPanel;
        public Panels.SentPetitionListPanelController sentPetitionListPanel;
        public Panels.ReceivedPetitionListPanelController receivedPetitionListPanel;
        public Panels.FriendAddPanelController friendAddTabPanel;

        void Start() {
            InitializeEvent();
        }

        /// <summary>
        /// Called by the stage controller before its first ChangeTab; until then each panel's
        /// Render returns without drawing.
        /// </summary>
        public void InitializeComponent(
            Selririx.Moefan.Data.Dao.UserFriendDao userFriendDao,
            Selririx.Moefan.Data.Dao.UserRecommendFriendDao userRecommendFriendDao,
            Selririx.Moefan.Data.Dao.UserFriendSentPetitionDao userFriendSentPetitionDao,
            Selririx.Moefan.Data.Dao.UserFriendReceivedPetitionDao userFriendReceivedPetitionDao,
            Selririx.Moefan.Services.FriendService friendService
        ) {
            friendListPanel.InitializeComponent(
                userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao, friendService
            );

            sentPetitionListPanel.InitializeComponent(
                userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao, friendService
            );

            receivedPetitionListPanel.InitializeComponent(
                userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao, friendService
            );

            friendAddTabPanel.InitializeComponent(
                userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao, userFriendReceivedPetitionDao, friendService
            );
        }

        private void InitializeEvent() {
            friendListTabButton.onClick.AddListener(
                delegate {
                    ChangeTab(Tab.FriendList);
                }
            );

            sentPetitionListTabButton.onClick.AddListener(
                delegate {
                    ChangeTab(Tab.SentPetitionList);
                }
            );

            receivedPetitionListTabButton.onClick.AddListener(
                delegate {
                    ChangeTab(Tab.ReceivedPetitionList);
                }
            );

            friendAddTabButton.onClick.AddListener(
                delegate {
                    ChangeTab(Tab.FriendAdd);
                }
            );
        }

        public void ChangeTab(Tab tab) {
            // The previous tab's state is cleared first, so whichever tab was selected before ends
            // up interactable and hidden without being tracked.
            SetInteractableToAllTabButton(true);
            SetActiveToAllTabPanel(false);

            switch (tab) {
                case Tab.FriendList:
                    SetHeader("フレンドリスト", "現在のフレンド一覧です。");
                    // The active tab's button is disabled, so clicking the current tab again
                    // cannot trigger another render.
                    friendListTabButton.interactable = false;
                    friendListPanel.gameObject.SetActive(true);
                    // Activation comes before Render, so the newly shown panel is filled each time
                    // its tab is entered.
                    friendListPanel.Render();
                    break;
                case Tab.SentPetitionList:
                    SetHeader("送信リスト", "他のフレンドに送信したフレンド申請が表示されます。");
                    sentPetitionListTabButton.interactable = false;
                    sentPetitionListPanel.gameObject.SetActive(true);
                    sentPetitionListPanel.Render();
                    break;
                case Tab.ReceivedPetitionList:
                    SetHeader("受信リスト", "他のフレンドから受信したフレンド申請が表示されます。");
                    receivedPetitionListTabButton.interactable = false;
                    receivedPetitionListPanel.gameObject.SetActive(true);
                    receivedPetitionListPanel.Render();
                    break;
                case Tab.FriendAdd:
                    SetHeader("フレンド追加", "他のプレイヤーとフレンドになって、ガチャPをたくさんゲットしましょう。");
                    friendAddTabButton.interactable = false;
                    friendAddTabPanel.gameObject.SetActive(true);
                    friendAddTabPanel.Render();
                    break;
                default:
                    // Reached only by a Tab value outside the four named ones, such as an integer
                    // cast to Tab.
                    throw new System.InvalidOperationException("unsupported tab");
            }
        }

        /// <summary>
        /// Used with true by ChangeTab to undo the previous selection before the new one is
        /// applied.
        /// </summary>
        private void SetInteractableToAllTabButton(bool interactable) {
            friendListTabButton.interactable = interactable;
            sentPetitionListTabButton.interactable = interactable;
            receivedPetitionListTabButton.interactable = interactable;
            friendAddTabButton.interactable = interactable;
        }

        private void SetActiveToAllTabPanel(bool active) {
            friendListPanel.gameObject.SetActive(active);
            sentPetitionListPanel.gameObject.SetActive(active);
            receivedPetitionListPanel.gameObject.SetActive(active);
            friendAddTabPanel.gameObject.SetActive(active);
        }

        /// <summary>
        /// The parameter shadows the description field, hence this.description for the field.
        /// </summary>
        private void SetHeader(string subText, string description) {
            SubText.text = subText;
            this.description.text = description;
        }
    }
}
