/*
 * Passes the result of an API request to delegates supplied by the caller and, on failure, shows
 * an error popup picked from the kind of failure. Each of the four delegates is optional, and a
 * null delegate is skipped. OnSuccess runs the success delegate and then OnFinish. OnFailure
 * separates transport errors (IsError) from server status codes, then opens a dialog whose button
 * retries, reloads the scene or loads the title. Every path through OnSuccess and OnFailure calls
 * OnFinish exactly once, as soon as any popup is opened and before the user presses its button;
 * OnProgress never calls it.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
#pragma warning disable 1591

namespace Selririx.Moefan.Data
{
    // 汎用的なリクエストハンドラ。Delegateを渡して処理を変える
    public class ApiRequestHandlerBasic<T> : ApiRequestHandler<T>
    {
        // 通信成功時
        protected Action<ApiRequest<T>> onSuccess;
        // Request Error発生時
        protected Func<ApiRequest<T>, bool> onBadRequest;
        // ダウンロード進捗
        protected Action<ApiRequest<T>, int, int> onProgress;
        // 完了時
        protected Action onFinish;

        /// <summary>
        /// Retry starts off, so a caller that wants retry dialogs must set UseRetry after
        /// construction.
        /// </summary>
        public ApiRequestHandlerBasic(
            Action<ApiRequest<T>> onSuccess = null,
            Func<ApiRequest<T>, bool> onBadRequest = null,
            Action<ApiRequest<T>, int, int> onProgress = null,
            Action onFinish = null)
        {
            this.onSuccess = onSuccess;
            this.onBadRequest = onBadRequest;
            this.onProgress = onProgress;
            this.onFinish = onFinish;

            this.UseRetry = false;
        }

        // リトライ有りにマーク
        public bool UseRetry { get; set; }

        // 成功時にデリゲートを呼び出す
        public virtual void OnSuccess(ApiRequest<T> req)
        {
            if (onSuccess != null)
            {
                onSuccess(req);
            }
            // OnFinish runs after the success delegate, so the finish delegate sees whatever state
            // the success delegate left behind.
            OnFinish();
        }

        /// <summary>
        /// This only forwards to the progress delegate and never triggers OnFinish.
        /// </summary>
        public virtual void OnProgress(ApiRequest<T> req, int downloaded, int downloadLength)
        {
            if (onProgress != null)
            {
                onProgress(req, downloaded, downloadLength);
            }
        }

        // Failure時の処理
        public virtual void OnFailure(ApiRequest<T> request)
        {
            // 何かしらのエラー
            if (request.IsError())
            {
                // This is a transport-level failure, so the message text comes from the request
                // error rather than from a server status code or error string.
                var message = TextManager.GetTextByRequestError(request.GetRequestError());
                
                // With UseRetry set, the dialog button sends the same request object again;
                // otherwise the button reloads the current scene.
                if (UseRetry)
                {
                    // リトライ用のPopup
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                        "エラー", message + "\nリトライします。", () =>
                        {
                            request.Send();
                        });
                }
                else
                {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow(
                        "エラー", message, () =>
                        {
                            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Reload();
                        });
                }
                // This runs right after the dialog opens, not when its button is pressed.
                OnFinish();
            }
            else
            {
                // なんらかのステータスコードが返却された場合
                var response = request.GetApiResponse();
                
                // A 400 is first offered to the bad-request delegate. If it returns false, the
                // caller has handled the error, so OnFinish runs and the generic popups are
                // skipped. If it returns true, or there is no delegate, the 400 falls through to
                // the switch below.
                if (response.StatusCode == 400 && onBadRequest != null)
                {
                    var isBrokenEntity = onBadRequest(request);

                    if (!isBrokenEntity)
                    {
                        OnFinish();
                        return;
                    }
                }

                // Example: a status of 401 or 500 shows the text for the server's error code and
                // then loads the title. Any status not listed here, for example 404, shows a fixed
                // unexpected-error message and also loads the title.
                switch (response.StatusCode)
                {
                    case 401:
                    case 500:
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー", TextManager.GetTextByErrorCode(response.Error), () =>
                        {
                            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                        });
                        break;
                    case 503:
                        try
                        {
                            // A 503 body is parsed as maintenance data. If parsing or building the
                            // popup throws, the catch shows a generic communication error that
                            // returns to the title.
                            var m = JsonFx.Json.JsonReader.Deserialize<ApiDataMaintenace>(response.ContentAsText);
                            var message = m.message;
                            var popup = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
                            popup.Initialize("メンテナンスのお知らせ", message, Views.UI.PopupWindow.PopupWindowStyle.NormalWithMiddleCenter);
                            // The action added here dismisses the popup, opens the official site
                            // URL and then loads the title scene.
                            popup.AddAction(new Views.UI.PopupWindow.PopupWindowAction(Views.UI.PopupWindow.PopupWindowActionType.OfficialSite, (view, content) =>
                            {
                                view.Dismiss();
                                UnityEngine.Application.OpenURL(GlobalSetting.OfficialSiteURL);
                                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                            }));
                            
                            popup.Show(true);
                        }
                        catch(Exception e)
                        {
                            Debug.Log("Error. " + e.Message);
                            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー", "通信エラーが発生しました。\nタイトルに戻ります。", () =>
                            {
                                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                            });
                        }
                        
                        
                        break;
                    case 400:
                        // For a 400 the server's error string picks the popup. An unsupported app
                        // version offers the store link. An unsupported resource version, or any
                        // other error string, shows its text and returns to the title.
                        switch (response.Error)
                        {
                            case "unsupported_app_version":
                            {
                                var message = TextManager.GetTextByErrorCode(response.Error);
                                var popup = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
                                popup.Initialize("アップデートのお知らせ", message, Views.UI.PopupWindow.PopupWindowStyle.NormalWithMiddleCenter);
                                popup.AddAction(new Views.UI.PopupWindow.PopupWindowAction(Views.UI.PopupWindow.PopupWindowActionType.AppStore, (view, content) =>
                                {
                                    view.Dismiss();
                                    UnityEngine.Application.OpenURL(GlobalSetting.StoreURL);
                                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                                }));
                                popup.Show(true);
                            }
                                break;
                            case "unsupported_resource_version":
                                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("アップデートのお知らせ",
                                    TextManager.GetTextByErrorCode(response.Error), () =>
                                    {
                                        ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                                    });
                                break;
                            default:
                                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー",
                                    TextManager.GetTextByErrorCode(response.Error),
                                    () =>
                                    {
                                        ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                                    });
                                break;
                        }
                        break;
                    default:
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("エラー",
                            "予期せぬエラーが発生しました",
                            () =>
                            {
                                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                            });
                        break;
                }

                // This is reached after every status branch, including a 400 for which the
                // delegate returned true.
                OnFinish();
            }
        }

        // 送信前に呼び出される
        public virtual void OnSendBefore()
        {
            // The base version only logs; subclasses override it to do work before a request goes
            // out.
            Debug.Log("OnSendBefore....Called.");
        }

        // 送信が終わったら呼び出される 成功している時も失敗している時も
        public virtual void OnFinish()
        {
            // Subclasses that override OnSuccess or OnFailure still reach this through their base
            // calls.
            Debug.Log("OnFinish....Called.");
            if (onFinish != null)
            {
                onFinish();
            }
        }
    }
}
