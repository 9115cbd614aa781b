/*
 * Hosts a web view inside an overlay window and routes its events. Initialize only stores the
 * starting Uri. Start, which Unity runs later, instantiates the web view, applies the margins,
 * subscribes five handlers and loads the page, so Initialize has to be called before Start. Pages
 * on the API host are fetched through an API request and injected as HTML; other hosts are loaded
 * directly. Closing, the back key and scene loading all go through OnClose, which raises onClose
 * before closing the window.
 */
using System.Collections.Generic;
using UnityEngine;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using System;

namespace Selririx.Moefan.Controllers.Common.Overlay {
    public class OverlayWebViewWindowController : OverlayWindowContentController {
        /* field */

        public GameObject webViewPrefab;

        public int windowMarginTop;
        public int windowMarginLeft;
        public int windowMarginBottom;
        public int windowMarginRight;

        private WebViewController webViewController;

        private Uri initialUri;

        /* event */

        public event System.Action onClose = delegate() {};

        /* method */

        private void Start() {
            webViewController = InstantiateAsChild(webViewPrefab).GetComponent<WebViewController>();
            webViewController.SetWindowMargin(windowMarginTop, windowMarginLeft, windowMarginBottom, windowMarginRight);
            webViewController.onReceiveLoadingScene += OnReceiveLoadingScene;
            webViewController.onReceiveOpeningUri += OnReceiveOpeningUri;
            webViewController.onReceiveRequestingApi += OnReceiveRequestingApi;
            webViewController.onReceiveClosingWebView += OnReceiveClosingWebView;
            webViewController.onReceiveAndroidBackKey += OnReceiveAndroidBackKey;

            // Only DnsSafeHost is compared, so scheme and port play no part; a same-host start
            // page is requested with "Get" and no args.
            if (initialUri.DnsSafeHost == GlobalSetting.Api.Host.DnsSafeHost) {
                LoadFromApi(initialUri, "Get", new Dictionary<string, string>());
            } else {
                LoadFromUri(initialUri);
            }
        }

        public void Initialize(Uri initialUri) {
            this.initialUri = initialUri;
        }


        public void Initialize(string initialUri) {
            // The Uri constructor throws on a malformed string before anything is stored.
            Initialize(new Uri(initialUri));
        }


        public void OnReceiveAndroidBackKey(WebViewController c) {
            OnClose();
        }


        public void OnClose() {
            onClose();
            Close();
        }


        public void OnReceiveClosingWebView(WebViewController c, WebViewAction action) {
            OnClose();
        }


        public void OnReceiveLoadingScene(WebViewController c, WebViewAction action) {
            // Old args are removed first, so a scene loaded without args does not see a previous
            // call's values; new args are saved only when non-empty.
            MemoryStorageManager.Instance.Delete(MemoryStorageManager.StorageKey.WebViewLoadingSceneArgs);
            if (!action.Args.IsNullOrEmpty()) {
                MemoryStorageManager.Instance.Save<Dictionary<string, string>>(MemoryStorageManager.StorageKey.WebViewLoadingSceneArgs, action.Args);
            }
            // The window closes and raises onClose before the requested scene starts loading.
            OnClose();
            SceneManager.Instance.Load(action.SceneName);
        }


        public void OnReceiveOpeningUri(WebViewController c, WebViewAction action) {
            // Navigation requests from the page are passed back to the same web view.
            c.OpenUri(action.Uri);
        }


        public void OnReceiveRequestingApi(WebViewController c, WebViewAction action) {
            // API requests from the page reuse LoadFromApi with the page's method and args, and
            // the response HTML replaces the current content.
            LoadFromApi(action.Uri, action.HttpMethod, action.Args);
        }


        private void LoadFromUri(Uri uri) {
            webViewController.LoadFromUri(uri);
        }

        private void LoadFromApi(Uri uri, string httpMethod, Dictionary<string, string> args) {
            WebViewApiRequest request = new WebViewApiRequest(uri, httpMethod, args);
            // On success, the response body is set as the web view's HTML with the request Uri; on
            // failure, it only logs and returns true. The third handler argument is null.
            request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<string>(
                (ApiRequest<string> r) => {
                    string html = r.GetApiResponse().Data;
                    webViewController.SetHtml(html, uri);
                },
                (ApiRequest<string> r) => {
                    Debug.Log("WebViewApiRequest Failure!");
                    return true;
                },
                null);
            request.Send();
        }
    }
}
