/*
 * Wraps a UniWebView so the game can show pages or rewritten HTML and turn messages sent from the
 * page into typed events. Awake wires the view's key and message callbacks and applies its
 * settings. SetHtml runs the HTML through three rewrites so links and POST forms route back
 * through the uniwebview scheme and size attributes match the area the margins leave. Incoming
 * messages become a WebViewAction and go by type to one of four events, while the Android back key
 * raises a fifth.
 */
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Common {
	public class WebViewController : Framework.SelririxMonoBehaviour {
		private readonly bool AutoShowWhenLoadComplete = true;
		private readonly bool SetShowSpinnerWhenLoading;
		private readonly bool BackButtonEnable;
		private readonly int AndroidBackKeyCode = 4;
		public UniWebView uniWebView;
		private int windowMarginTop;
		private int windowMarginLeft;
		private int windowMarginBottom;
		private int windowMarginRight;
		public int defaultFullWindowWidth = 1920;
		public int defaultFullWindowHeight = 1080;
		/// <summary>
		/// Each backing delegate starts as an empty lambda, so dispatch can invoke it without a
		/// null check even when nobody has subscribed.
		/// </summary>
		private Action<WebViewController, WebViewAction> onReceiveLoadingSceneAction = (WebViewController c, WebViewAction a) => { };
		private Action<WebViewController, WebViewAction> onReceiveRequestingApiAction = (WebViewController c, WebViewAction a) => { };
		private Action<WebViewController, WebViewAction> onReceiveOpeningUriAction = (WebViewController c, WebViewAction a) => { };
		private Action<WebViewController, WebViewAction> onReceiveClosingWebViewAction = (WebViewController c, WebViewAction a) => { };
		private Action<WebViewController> onReceiveAndroidBackKeyAction = (WebViewController c) => { };
		public event Action<WebViewController, WebViewAction> onReceiveLoadingScene {
			add { onReceiveLoadingSceneAction += value; }
			remove { onReceiveLoadingSceneAction -= value; }
		}

		public event Action<WebViewController, WebViewAction> onReceiveRequestingApi {
			add { onReceiveRequestingApiAction += value; }
			remove { onReceiveRequestingApiAction -= value; }
		}

		public event Action<WebViewController, WebViewAction> onReceiveOpeningUri {
			add { onReceiveOpeningUriAction += value; }
			remove { onReceiveOpeningUriAction -= value; }
		}

		public event Action<WebViewController, WebViewAction> onReceiveClosingWebView {
			add { onReceiveClosingWebViewAction += value; }
			remove { onReceiveClosingWebViewAction -= value; }
		}

		public event Action<WebViewController> onReceiveAndroidBackKey {
			add { onReceiveAndroidBackKeyAction += value; }
			remove { onReceiveAndroidBackKeyAction -= value; }
		}

		private void Awake() {
			InitializeUniWebView();
		}

		/// <summary>
		/// ReplaceHtmlDataWindowSize also reads the stored margins, so call this before SetHtml if
		/// the size attributes should account for them.
		/// </summary>
		public void SetWindowMargin(int top, int left, int bottom, int right) {
			windowMarginTop = top;
			windowMarginLeft = left;
			windowMarginBottom = bottom;
			windowMarginRight = right;
			uniWebView.insets = new UniWebViewEdgeInsets(top, left, bottom, right);
		}
		
		public void LoadFromUri(Uri uri) {
			uniWebView.Load(uri.OriginalString);
		}

		/// <summary>
		/// Each rewrite takes the previous one's output: links first, then forms, then size
		/// attributes.
		/// </summary>
		public void SetHtml(string html, Uri baseUri) {
			string aTagReplaced = ReplaceHtmlATagUri(html);
			string formTagReplaced = ReplaceHtmlFormTagUri(aTagReplaced);
			string htmlDataWindowSizeReplaced = ReplaceHtmlDataWindowSize(formTagReplaced);
			uniWebView.LoadHTMLString(htmlDataWindowSizeReplaced, baseUri.OriginalString);
		}
		
		public void OpenUri(Uri uri) {
			Application.OpenURL(uri.OriginalString);
		}

		/// <summary>
		/// An action type outside the four handled cases throws InvalidEnumArgumentException
		/// instead of being ignored.
		/// </summary>
		private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
			var e = new WebViewAction(message.path, message.args);			
			switch (e.Type) {
				case WebViewActionType.LoadingScene:
					onReceiveLoadingSceneAction(this, e);
					break;
				case WebViewActionType.RequestingApi:
					onReceiveRequestingApiAction(this, e);
					break;
				case WebViewActionType.OpeningUri:
					onReceiveOpeningUriAction(this, e);
					break;
				case WebViewActionType.ClosingWebView:
					onReceiveClosingWebViewAction(this, e);
					break;
				default:
					throw new System.ComponentModel.InvalidEnumArgumentException();						
			}
		}

		private void InitializeUniWebView() {
			uniWebView.OnReceivedKeyCode += (WebViewAction, keyCode) => {
				if (keyCode == AndroidBackKeyCode)
					onReceiveAndroidBackKeyAction(this);
			};

			uniWebView.OnReceivedMessage += (w, m) => {
				OnReceivedMessage(w, m);				
			};
			
			uniWebView.autoShowWhenLoadComplete = AutoShowWhenLoadComplete;
			uniWebView.SetShowSpinnerWhenLoading(SetShowSpinnerWhenLoading);
			uniWebView.backButtonEnable = BackButtonEnable;
			// This runs during Awake, before any caller can set margins, so it applies the fields'
			// current values, which are zero by default.
			SetWindowMargin(windowMarginTop, windowMarginLeft, windowMarginBottom, windowMarginRight);
		}
		
		private string ReplaceHtmlATagUri(string html) {
			// Matches only an href that directly follows "<a " in double quotes and starts with
			// http or https. The lazy match stops at the first closing quote. The URL is escaped
			// so it survives as a query value of the uniwebview link.
			var regex = new Regex("<a href=\"(?<url>https?.+?)\"");
			var replacedHtml = regex.Replace(html, match => "<a href=\"uniwebview://link?url={0}\"".Formats(WWW.EscapeURL(match.Groups["url"].Value)));
			return replacedHtml;	
		}
		
		private string ReplaceHtmlFormTagUri(string html) {
			// Requires action before method="post" in exactly this order. Any remaining attributes
			// are captured as props and kept. The form is resent as GET to the uniwebview scheme,
			// with the original method and URL carried in hidden fields. Here the URL is inserted
			// as-is.
			var regex = new Regex("<form action=\"(?<url>https?.+?)\" method=\"post\"(?<props>.*?)>");
			var replaced = regex.Replace(html, match => "<form action=\"uniwebview://link\" method=\"get\"{0}><input type=\"hidden\" name=\"_method\" value=\"post\"><input type=\"hidden\" name=\"url\" value=\"{1}\">".Formats(match.Groups["props"].Value, match.Groups["url"].Value));
			return replaced;	
		}

		private string ReplaceHtmlDataWindowSize(string html) {
			var regex = new Regex("data-window-width=\".+?\"");
			// The width is the full width minus the left and right margins. For example, 1920 -
			// 100 - 100 gives data-window-width="1720".
			var replaced = regex.Replace(html, match => "data-window-width=\"{0}\"".Formats(this.defaultFullWindowWidth - windowMarginLeft - windowMarginRight));
			var regexHeight = new Regex("data-window-height=\".+?\"");
			var replacedHeight = regexHeight.Replace(replaced, match => "data-window-height=\"{0}\"".Formats(this.defaultFullWindowHeight - windowMarginTop - windowMarginBottom));
			return replacedHeight;
		}
	}
}
