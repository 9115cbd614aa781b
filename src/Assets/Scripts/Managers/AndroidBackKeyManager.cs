/*
 * Routes the Escape key, which Unity reports for the Android back button, to a stack of actions.
 * Screens push handlers, and each allowed press pops and runs the most recently pushed one.
 * Presses are ignored while blocked, while an action runs, while a current user is still in the
 * tutorial, or while the load indicator shows. SetApplicationExitAction registers a handler that
 * opens a quit confirmation and re-registers itself if the popup closes without quitting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Selririx.Moefan.Models.Entities;
using Selririx.Framework;
using Selririx.Moefan.Views.UI;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Managers
{
    public class AndroidBackKeyManager : ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>
    {
        /// <summary>
        /// Last in, first out: the newest handler answers the next press.
        /// </summary>
        private Stack<Action> backKeyActions;
        private bool isExecutingBackKeyAction;
        private bool isBlockingToExecuteBackKeyAction;

        void Awake()
        {
            this.backKeyActions = new Stack<Action>();
            this.isExecutingBackKeyAction = false;
            this.isBlockingToExecuteBackKeyAction = false;
        }

        /// <summary>
        /// Reacts to key-up, which Unity reports on one frame per press, so a single press runs at
        /// most one action.
        /// </summary>
        void Update()
        {
            // バックキーが押された、かつ、アクションが設定されている場合
            if (this.CanUseBackKey() && this.IsBackKeyTapped() && this.HasBackKeyAction())
            {
                this.ExecBackKeyAction();
            }
        }

        private bool CanUseBackKey()
        {
            if (this.isBlockingToExecuteBackKeyAction)
            {
                return false;
            }

            if (this.isExecutingBackKeyAction)
            {
                return false;
            }

            // With no current user this check is skipped; a current user who has not finished the
            // tutorial disables the back key.
            if (ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.ExistCurrentUser && ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.IsFinishTutorial() == false)
            {
                return false;
            }

            // ロード中は処理しない
            if (ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.IsShowingLoadIndicator)
            {
                return false;
            }

            return true;
        }

        private bool IsBackKeyTapped()
        {
            return Input.GetKeyUp(KeyCode.Escape);
        }

        /// <summary>
        /// 戻るキー押された時の処理が設定されているかどうか
        /// </summary>
        /// <returns>戻るキー押された時の処理が設定されているかどうか</returns>
        private bool HasBackKeyAction()
        {
            return this.backKeyActions.Count > 0;
        }

        /// <summary>
        /// Pops before running, so the action can push new handlers, as the exit action does,
        /// without them being removed afterwards.
        /// </summary>
        private void ExecBackKeyAction()
        {
            // アクションを実行中にする
            this.isExecutingBackKeyAction = true;

            // 戻る処理の取得
            Action action = this.PopBackKeyAction();

            // アクションを実行する
            action();

            // アクションの実行が終了する
            this.isExecutingBackKeyAction = false;
        }

        /// <summary>
        /// Removes the most recently pushed handler, not the oldest, and does nothing on an empty
        /// stack.
        /// </summary>
        public void DeleteFirstBackKeyAction()
        {
            if (this.HasBackKeyAction())
            {
                this.PopBackKeyAction();
            }
        }

        private Action PopBackKeyAction()
        {
            Action action = this.backKeyActions.Pop();
            Debug.Log("AndroidBackKeyManager.PopBackKeyAction: " + action.GetHashCode());
            return action;
        }

        public void PushBackKeyAction(Action backKeyAction)
        {
            Debug.Log("AndroidBackKeyManager.PushBackKeyAction: " + backKeyAction.GetHashCode());
            this.backKeyActions.Push(backKeyAction);
        }

        /// <summary>
        /// アプリ終了処理
        /// </summary>
        public void SetApplicationExitAction()
        {
            // Trace: the stack is [exit]. A press pops it, opens the popup and pushes a dismiss
            // handler, giving [dismiss]. Cancel pops that handler and pushes exit again; a second
            // press instead dismisses the popup and pushes exit. Both paths end with [exit].
            this.PushBackKeyAction(() =>
            {
                PopupWindowView popup = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow(
                    PopupWindowStyle.Normal,
                    "確認",
                    "アプリを終了しますか？",
                    () =>
                    {
                        Application.Quit();
                    },
                    () =>
                    {
                        this.DeleteFirstBackKeyAction();
                        SetApplicationExitAction();
                    },
                    true);

                // ポップアップが開いている時に戻るキーが押された時に、ポップアップを閉じるイベントを登録する
                this.PushBackKeyAction(() =>
                {
                    popup.Dismiss();
                    SetApplicationExitAction();
                });
            });
        }

        /// <summary>
        /// Also resets both flags, so it releases a block set by BlockBackKeyAction.
        /// </summary>
        public void ClearBackKeyActions()
        {
            this.backKeyActions.Clear();
            this.isExecutingBackKeyAction = false;
            this.isBlockingToExecuteBackKeyAction = false;
        }

        /// <summary>
        /// While set, presses are ignored, but handlers stay on the stack until
        /// UnblockBackKeyAction.
        /// </summary>
        public void BlockBackKeyAction()
        {
            this.isBlockingToExecuteBackKeyAction = true;
        }

        public void UnblockBackKeyAction()
        {
            this.isBlockingToExecuteBackKeyAction = false;
        }
    }
}
