using System.Linq;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.UI.PopupWindow;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Moefan.Tests
{
	/// <summary>API errors as ApiRequestHandlerBasic shows them: maintenance, update, error dialog back to Title.</summary>
	public class ErrorTests
	{
		// the user info call of the data sync, with the handler the game gives it
		static void SendUserInfo()
		{
			var request = new UserInfoApiRequest();
			// A success fails the test, because every case here expects an error.
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<User>>(res => Assert.Fail("succeeded"), res => true);
			request.Send();
			AccountTests.Wait();
		}

		static PopupWindowView Popup(string title)
		{
			// Single also checks that exactly one popup is open.
			var popup = Object.FindObjectsOfType<PopupWindowView>().Single();
			Assert.Equal(title, popup.titleText.text);
			return popup;
		}

		// presses the popup's button and lets the scene change run
		static void Press(PopupWindowView popup, PopupWindowActionType type)
		{
			// Buttons are found by a name equal to the action type's name. The engine then runs so
			// the scene load the button starts can finish.
			popup.bodyButtons.Single(b => b.name == type.ToString()).GetComponent<Button>().onClick.Invoke();
			EngineHost.Run(5);
		}

		static void SignedIn()
		{
			AccountTests.SignUp(AccountTests.NewGame(), "Gina");
			Moefan.Player.Host.Start(null);
		}

		[Fact]
		public void MaintenanceShowsItsMessageAndReturnsToTitle()
		{
			SignedIn();
			TestServer.Host.MaintenanceMessage = "本日12時まで";
			// Cleared in finally so a failure cannot leave the shared server in maintenance for
			// later tests.
			try {
				SendUserInfo();
			} finally {
				TestServer.Host.MaintenanceMessage = null;
			}
			var popup = Popup("メンテナンスのお知らせ");
			Assert.Equal("本日12時まで", popup.messageText.text);
			Press(popup, PopupWindowActionType.OfficialSite);
			Assert.Equal("Title", Application.loadedLevelName);
		}

		[Fact]
		public void AnOldAppVersionShowsTheUpdatePopup()
		{
			SignedIn();
			AccountTests.Server.MinAppVersion = "99.0.0";
			// Reset in finally for the same reason: the server state is shared.
			try {
				SendUserInfo();
			} finally {
				AccountTests.Server.MinAppVersion = null;
			}
			var popup = Popup("アップデートのお知らせ");
			Assert.Equal(TextManager.GetTextByErrorCode("unsupported_app_version"), popup.messageText.text);
			Press(popup, PopupWindowActionType.AppStore);
			Assert.Equal("Title", Application.loadedLevelName);
		}

		[Fact]
		public void ANetworkErrorShowsTheRequestErrorText()
		{
			SignedIn();
			// nothing listens on port 1: the request fails without a status code
			var request = new WebViewApiRequest(new System.Uri("http://127.0.0.1:1/"), "get", null);
			request.ApiRequestHandler = new ApiRequestHandlerBasic<string>(res => Assert.Fail("succeeded"));
			request.Send();
			AccountTests.Wait();

			Assert.True(request.IsError());
			Assert.Equal(RequestError.Error, request.GetRequestError());
			Assert.Equal(TextManager.GetTextByRequestError(RequestError.Error), Popup("エラー").messageText.text);
		}

		[Fact]
		public void AnUnauthorizedCallThatCannotBeRenewedShowsAnErrorAndReturnsToTitle()
		{
			SignedIn();
			var state = AccountTests.Server;
			// the access token expired, the refresh token is gone and the saved password no longer logs in
			state.ExpireAccessTokens();
			state.RefreshTokens.Clear();
			state.FindUserByUsername(new Selririx.Moefan.Data.Dao.AccountDao().LoadOrException().username).password = "changed";

			SendUserInfo();

			var popup = Popup("エラー");
			// The message is the expired-token text, even though renewal and re-login both failed
			// as well.
			Assert.Equal(TextManager.GetTextByErrorCode("expired_token"), popup.messageText.text);
			Press(popup, PopupWindowActionType.OK);
			Assert.Equal("Title", Application.loadedLevelName);
		}
	}
}
