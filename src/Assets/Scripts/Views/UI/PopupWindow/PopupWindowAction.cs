/*
 * Pairs a button type with the callback run when the button is pressed. Invoke passes the window
 * and its content object straight through.
 */
using System;
using UnityEngine;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// ポップアップウィンドウのボタンと、押された時の処理
	/// </summary>
	public class PopupWindowAction {

		public PopupWindowActionType Type { get; private set; }

		private Action<PopupWindowView, GameObject> action;

		/// <param name="type">ボタンの種類</param>
		/// <param name="action">押された時の処理（ウィンドウ, 内容のオブジェクト）</param>
		public PopupWindowAction(PopupWindowActionType type, Action<PopupWindowView, GameObject> action) {
			this.Type = type;
			this.action = action;
		}

		public void Invoke(PopupWindowView view, GameObject content) {
			// A null action given to the constructor fails here with NullReferenceException, not
			// when the object is constructed.
			this.action(view, content);
		}
	}
}
