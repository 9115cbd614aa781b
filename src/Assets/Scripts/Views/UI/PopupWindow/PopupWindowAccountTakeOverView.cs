/*
 * Holds the ID and password fields and a list of error kinds. GetError turns the list into one
 * message with a line per error, in the order the errors were added.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Selririx.Framework;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	/// <summary>
	/// データ引き継ぎの入力（ID, パスワード）
	/// </summary>
	public class PopupWindowAccountTakeOverView : SelririxMonoBehaviour {

		public enum ErrorType {
			EmptyId,
			EmptyPassword,
			GrantError,
		}

		public InputField id;
		public InputField password;

		/// <summary>
		/// Duplicates are kept, so adding EmptyId twice shows its line twice until ResetError.
		/// </summary>
		private List<ErrorType> errors = new List<ErrorType> ();

		public void SetId(string id) {
			this.id.text = id;
		}

		public void SetPassword(string password) {
			this.password.text = password;
		}

		public void AddError(ErrorType error) {
			this.errors.Add (error);
		}

		public void ResetError() {
			this.errors = new List<ErrorType> ();
		}

		/// <summary>
		/// エラーの説明文
		/// </summary>
		public string GetError() {
			// No errors gives an empty string. Otherwise every line ends with a newline, including
			// the last.
			string text = string.Empty;
			foreach (ErrorType error in this.errors) {
				switch (error) {
				case ErrorType.EmptyId:
					text = text + "IDを入力してください。\n";
					break;
				case ErrorType.EmptyPassword:
					text = text + "パスワードを入力してください。\n";
					break;
				case ErrorType.GrantError:
					text = text + "IDまたはパスワードが間違っています。\n";
					break;
				}
			}
			return text;
		}
	}
}
