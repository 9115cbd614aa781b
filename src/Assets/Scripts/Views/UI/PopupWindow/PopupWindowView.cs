/*
 * The window is initialized either as text, with a styled title and message, or with a content
 * object built by a callback. Buttons are then added with AddAction, and the window is shown with
 * Show and removed with Dismiss. Each button passes the window and its current content object to
 * its PopupWindowAction, so the action can read custom input or dismiss the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// ポップアップウィンドウ
	/// タイトル、内容（本文か任意のオブジェクト）、下にボタンを並べる
	/// </summary>
	public class PopupWindowView : SelririxMonoBehaviour {

		public Text titleText;
		public Text messageText;
		public Color alertTitleColor = Color.red;
		// 内容を置く場所
		public GameObject contentObject;
		// ボタンを並べる場所
		public GameObject buttonsObject;
		// 追加したボタン（追加順）
		public List<GameObject> bodyButtons = new List<GameObject> ();

		private GameObject content;

		/// <summary>
		/// 本文のウィンドウとして初期化する
		/// </summary>
		public void Initialize(string title, string message, PopupWindowStyle style) {
			this.titleText.text = title;
			this.messageText.text = message;
			// Only Alert sets the title color; the other styles leave it as it was. A value
			// outside the enum leaves the alignment unchanged.
			switch (style) {
			case PopupWindowStyle.Normal:
				this.messageText.alignment = TextAnchor.UpperLeft;
				break;
			case PopupWindowStyle.NormalWithMiddleCenter:
				this.messageText.alignment = TextAnchor.MiddleCenter;
				break;
			case PopupWindowStyle.Alert:
				this.messageText.alignment = TextAnchor.MiddleCenter;
				this.titleText.color = this.alertTitleColor;
				break;
			}
			// For text windows, the message Text object itself is the content handed to button
			// actions.
			this.content = this.messageText.gameObject;
		}

		/// <summary>
		/// 内容を作って置くウィンドウとして初期化する
		/// </summary>
		public void Initialize(string title, Func<PopupWindowView, GameObject> createContent) {
			this.titleText.text = title;
			// The message text is hidden because the created object takes its place.
			this.messageText.gameObject.SetActive (false);
			this.content = createContent (this);
			// worldPositionStays false keeps the created object's local layout relative to
			// contentObject.
			this.content.transform.SetParent (this.contentObject.transform, false);
		}

		/// <summary>
		/// ボタンを追加する（オブジェクト名はボタンの種類）
		/// </summary>
		public void AddAction(PopupWindowAction action) {
			var buttonObject = new GameObject (action.Type.ToString ());
			// Only the first button added gets this tag. Unity throws if the tag is not defined in
			// the project's tag settings.
			if (this.bodyButtons.Count == 0) buttonObject.tag = "PopupWindowButton1";
			buttonObject.transform.SetParent (this.buttonsObject.transform, false);
			var image = buttonObject.AddComponent<Image> ();
			// The button sprite is looked up by action type.
			image.sprite = BattleResourceManager.Instance.LoadPopupWindowActionButton (action.Type);
			var button = buttonObject.AddComponent<Button> ();
			// The lambda reads this.content when the button is clicked, so the content reflects
			// whichever Initialize ran last.
			button.onClick.AddListener (() => {
				action.Invoke (this, this.content);
			});
			this.bodyButtons.Add (buttonObject);
		}

		public void Show() {
			Show (false);
		}

		/// <summary>
		/// 表示する
		/// </summary>
		/// <param name="animation">拡大しながら表示する</param>
		public void Show(bool animation) {
			this.gameObject.SetActive (true);
			if (animation) {
				// Starts at 80% scale and tweens to full size over 0.2 seconds with an ease-out
				// cubic curve.
				this.transform.localScale = new Vector3 (0.8f, 0.8f, 1f);
				iTween.ScaleTo (this.gameObject, iTween.Hash ("scale", Vector3.one, "time", 0.2f, "easetype", iTween.EaseType.easeOutCubic));
			}
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		public void Dismiss() {
			this.gameObject.SetActive (false);
			// Destroy takes effect at the end of the frame, so deactivating first hides the window
			// at once.
			Destroy (this.gameObject);
		}
	}
}
