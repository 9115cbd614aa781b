/*
 * Shows the username and password of the account loaded from AccountDao, and copies either to the
 * clipboard through ClipboardManager when its copy button is clicked.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.GameConfig
{
	public class TakeOverController : SelririxMonoBehaviour
	{
		public Text usernameText;
		public Text passwordText;
		public Button usernameCopyButton;
		public Button passwordCopyButton;
		
		private ReactiveProperty<Account> account;
		
		void Start ()
		{
			account = new ReactiveProperty<Account>(new AccountDao ().LoadOrException (null));

			// The subscription fires at once with the loaded account, filling both texts.
			account.DistinctUntilChanged ().Subscribe (a => {
				usernameText.text = a.username;
				passwordText.text = a.password;
			});

			// Copies read account.Value at click time, so they follow any later change to the
			// property.
			usernameCopyButton.OnClickAsObservable ().Subscribe (_ => SceneSelririxMonoBehaviour<ClipboardManager>.Instance.SetClipBoard (account.Value.username));
			passwordCopyButton.OnClickAsObservable ().Subscribe (_ => SceneSelririxMonoBehaviour<ClipboardManager>.Instance.SetClipBoard (account.Value.password));
		}
	}
}
