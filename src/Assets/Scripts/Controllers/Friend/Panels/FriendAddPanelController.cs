/*
 * Renders the add-friend panel: it shows the current user's alias ID with a button to copy it,
 * lists recommended users, and sends friend petitions. A petition starts either from a typed
 * alias, which is validated and resolved to a user through a UserSearchApiRequest, or from a
 * SimpleUser whose id is already known. Both paths meet in SendPetition(long, string), which asks
 * for confirmation and then calls FriendService.SendPetition; success clears the input and
 * re-renders the panel, and known error codes each get their own dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Friend.Panels {
    public class FriendAddPanelController : AbstractPanelController {
        public InputField aliasInputField;
        public Button sendPetitionButton;
        public Text aliasText;
        public Button copyButton;
        public GameObject cellContent;
        public GameObject cellPrefab;

        /// <summary>
        /// Listeners are attached once here rather than in Render, which runs on every tab switch
        /// and after each successful petition.
        /// </summary>
        void Start() {
            InitializeEvent();
        }

        private void InitializeEvent() {
            sendPetitionButton.onClick.AddListener(
                delegate {
                    // The field is read at click time, so the current text is sent, not whatever
                    // was there when the listener was attached.
                    SendPetition(aliasInputField.text);
                }
            );

            copyButton.onClick.AddListener(
                delegate {
                    CopyAliasId();
                }
            );
        }

        public void Render() {
            if (!componentInitialized) {
                return;
            }

            Selririx.Moefan.Models.Entities.User user;
            user = Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.UserDataManager>.Instance.CurrentUser;

            aliasText.text = user.aliasId;

            // Highest level first, with ties broken by ascending id; for example (level 30, id 5),
            // (level 30, id 2), (level 12, id 1) render as id 2, id 5, id 1.
            var recommendFriends =
                userRecommendFriendDao.SelectAll()
                .OrderByDescending(v => v.level)
                .ThenBy(v => v.id)
                .ToList();
            RenderCells(recommendFriends);
        }

        private void RenderCells(System.Collections.Generic.List<Selririx.Moefan.Models.Entities.SimpleUser> recommendFriends) {
            // Old cells are destroyed before new ones are instantiated, so repeated renders
            // replace the list rather than append to it.
            this.ResetCells();

            foreach (Selririx.Moefan.Models.Entities.SimpleUser recommendFriend in recommendFriends) {
                GameObject obj = Instantiate(cellPrefab);
                cellContent.AppendChild(obj, false);
                RecommendFriendCellController controller = obj.GetComponent<RecommendFriendCellController>();
                controller.Initialize(recommendFriend, SendPetition);
                controller.Render();
                controller.userMonsterCellController.DetailEnable = true;
            }
        }

        private void CopyAliasId() {
            // Copies the alias from CurrentUser at click time rather than from aliasText, so it
            // does not depend on Render having run.
            Selririx.Framework.SceneSelririxMonoBehaviour<Selririx.Moefan.Managers.ClipboardManager>.Instance.SetClipBoard(
                Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.UserDataManager>.Instance.CurrentUser.aliasId
            );
        }

        /// <summary>
        /// Takes a SimpleUser such as a recommended entry; its id and nickname are already known,
        /// so it goes straight to confirmation without the alias search.
        /// </summary>
        private void SendPetition(Selririx.Moefan.Models.Entities.SimpleUser recommendFriend) {
            if (!componentInitialized) {
                return;
            }

            SendPetition(recommendFriend.id, recommendFriend.nickname);
        }

        /// <summary>
        /// Typed-alias path: an empty entry and the user's own alias are rejected locally with a
        /// dialog, and any other alias is looked up on the server before anything is sent.
        /// </summary>
        private void SendPetition(string aliasId) {
            if (!componentInitialized) {
                return;
            }

            if (aliasId.IsNullOrEmpty()) {
                Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                    "入力確認",
                    "IDが入力されていません",
                    null
                );
                return;
            }

            Selririx.Moefan.Models.Entities.User currentUser = Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.UserDataManager>.Instance.CurrentUser;

            // Compared against the user's own alias rather than id, because the input is an alias;
            // no search request is made for oneself.
            if (currentUser.aliasId == aliasId) {
                Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                    "入力確認",
                    "他のユーザのIDを入力してください",
                    null
                );
                return;
            }

            Selririx.Moefan.Data.Api.UserSearchApiRequest request = new Selririx.Moefan.Data.Api.UserSearchApiRequest(aliasId);
            request.ApiRequestHandler = new Selririx.Moefan.Data.ApiRequestHandlerWithLoadingIndicator<Selririx.Moefan.Data.ApiDataSimple<Selririx.Moefan.Models.Entities.SimpleUser>>(
                delegate(Selririx.Moefan.Data.ApiRequest<Selririx.Moefan.Data.ApiDataSimple<Selririx.Moefan.Models.Entities.SimpleUser>> res) {
                    Selririx.Moefan.Data.ApiDataSimple<Selririx.Moefan.Models.Entities.SimpleUser> apiResponse = res.GetApiResponse().Data;
                    Selririx.Moefan.Models.Entities.SimpleUser user = apiResponse.entry;

                    // The found user's id and nickname feed the same confirmation step used by the
                    // SimpleUser overload.
                    SendPetition(user.id, user.nickname);
                },
                delegate(Selririx.Moefan.Data.ApiRequest<Selririx.Moefan.Data.ApiDataSimple<Selririx.Moefan.Models.Entities.SimpleUser>> res) {
                    string error = res.GetApiResponse().Error;
                    // Only the user-not-found code is given its own dialog and returns false; any
                    // other error code returns true to the handler.
                    if (error == Selririx.Moefan.Data.Api.UserSearchApiRequest.ErrorCodeUserNotFound) {
                        Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                            "確認",
                            Selririx.Moefan.Data.Api.UserSearchApiRequest.ErrorWordUserNotFound,
                            null
                        );
                        return false;
                    }

                    return true;
                },
                null
            );
            request.Send();
        }

        /// <summary>
        /// Shared final step for both paths: nothing is sent until the user accepts the
        /// confirmation popup naming the target.
        /// </summary>
        private void SendPetition(long id, string name) {
            if (!componentInitialized) {
                return;
            }

            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenConfirmPopupWindow(
                Selririx.Moefan.Views.UI.PopupWindow.PopupWindowStyle.Normal,
                "確認",
                string.Format("{0}さんにフレンド申請しますか？", name),
                delegate {
                    // Runs after a successful send: shows a confirmation, clears the alias field
                    // and re-renders, which reads the recommended users from the DAO again.
                    System.Action<Selririx.Moefan.Models.Entities.UserFriendSentPetition> handler = (p => {
                        Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                            "確認",
                            "申請を送りました",
                            null
                        );
                        ResetInput();
                        Render();
                    });

                    // Clears the input first on any error, then maps six known codes (own and
                    // other friend limits, own and other petition limits, already petitioned,
                    // already friends) to their own message dialogs, each returning false; an
                    // unknown code returns true, as in the search error handler.
                    System.Func<string, bool> handleError = (e => {
                        ResetInput();

                        if (e == Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorCodeExceedLimitForOwn) {
                            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                                "確認",
                                Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorWordExceedLimitForOwn,
                                null
                            );
                            return false;
                        } else if (e == Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorCodeExceedLimitForOther) {
                            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                                "確認",
                                Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorWordExceedLimitForOther,
                                null
                            );
                            return false;
                        } else if (e == Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorCodeExceedPetitionLimitForOwn) {
                            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                                "確認",
                                Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorWordExceedPetitionLimitForOwn,
                                null
                            );
                            return false;
                        } else if (e == Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorCodeExceedPetitionLimitForOther) {
                            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                                "確認",
                                Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorWordExceedPetitionLimitForOther,
                                null
                            );
                            return false;
                        } else if (e == Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorCodeAlreadyPetitioned) {
                            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                                "確認",
                                Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorWordAlreadyPetitioned,
                                null
                            );
                            return false;
                        } else if (e == Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorCodeAlreadyFriend) {
                            Selririx.Framework.ApplicationSelririxMonoBehaviour<Selririx.Moefan.Managers.GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                                "確認",
                                Selririx.Moefan.Data.Api.UserFriendPetitionSendApiRequest.ErrorWordAlreadyFriend,
                                null
                            );
                            return false;
                        }

                        return true;
                    });

                    // The handlers go to FriendService, which was built with the same DAO
                    // instances this panel reads in Render.
                    friendService.SendPetition(id, handler, handleError);
                },
                null,
                true
            );
        }

        private void ResetInput() {
            // Called after both success and error of a send, but not after a failed alias search
            // or a cancelled confirmation, so a mistyped alias stays in the field for correction.
            aliasInputField.text = string.Empty;
        }

        private void ResetCells() {
            foreach (Transform transform in cellContent.transform) {
                Destroy(transform.gameObject);
            }
        }
    }
}
