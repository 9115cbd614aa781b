/*
 * Account-creation popup view. It shows a live remaining-character counter for the nickname field
 * and gathers AccountService errors into one error text. It also passes the agreement button on to
 * onAgreementButton. The agreement toggle is switched off in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Selririx.Moefan.Services;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Managers;
using UnityEngine.EventSystems;
using Selririx.Framework;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	public class PopupWindowAccountCreateView : SelririxMonoBehaviour {
	
		public Text errorDescriptionText;
		public Text textCountText;
		public Color textCountTextDefaultColor;
		public Color textCountTextErrorColor;
		public InputField nickname;
		public Toggle agreementToggle;
		public System.Action onAgreementButton = delegate() {};

		private AccountService accountService;
		
		private List<AccountService.AccountError> errors = new List<AccountService.AccountError> ();

		void Start () {
            agreementToggle.isOn = false;

			nickname.onValueChange.AddListener (delegate(string t) {
				// Example: with a maximum of 10 and 12 typed characters the counter shows -2 in
				// the error colour. A count of 0 still uses the default colour.
				int remain = GlobalSetting.NickNameMaxLength - nickname.text.Length;
				textCountText.text = "{0}".Formats (remain);
				if (remain >= 0) {
					textCountText.color = textCountTextDefaultColor;
				} else {
					textCountText.color = textCountTextErrorColor;
				}
			});

			this.accountService = new AccountService(new AccountDao(), new TutorialReportStatusDao());
		}

		public string GetNickName() {
			return nickname.text;
		}

		public void AddError(AccountService.AccountError error) {
			this.errors.Add (error);
			this.ShowError ();
		}
		
		/// <summary>
		/// Error strings are joined with no separator, in the order they were added.
		/// </summary>
		private void ShowError() {
			string text = string.Empty;
			foreach (AccountService.AccountError error in this.errors) {
				text = text + this.accountService.GetErrorString (error);
			}
			this.errorDescriptionText.text = text;
		}
		
		/// <summary>
		/// Clears the list but not the text on screen. The old message stays until the next
		/// AddError calls ShowError.
		/// </summary>
		public void ResetError() {
			this.errors = new List<AccountService.AccountError> ();
		}
		
		public bool IsToggleOn() {
			bool b = true;
			return this.agreementToggle.isOn == b;
		}


		public void OnAgreementButton() {
			this.onAgreementButton();
		}
	}
}
