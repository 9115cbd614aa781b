/*
 * Drives account sign-up, nickname checks, token refresh and take-over through AccountService and
 * the API requests against the shared test server, then checks both the server's State and the
 * account AccountDao has saved. Each test starts with NewGame, which resets the engine and deletes
 * any saved account, and SignUp then creates an account and logs in with it. A result is read only
 * after Wait has let the engine run, so each request is followed by Wait. ErrorTests reuses
 * NewGame, SignUp, Wait and Server.
 */
using System;
using State = GameServer.State;
using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
	/// <summary>The Title jobs through AccountService and the API layer, against the server stand-in.</summary>
	public class AccountTests
	{
		/// <summary>
		/// Live state of the one server host the tests share, read and changed directly to set up
		/// and check cases.
		/// </summary>
		internal static State Server
		{
			get { return TestServer.Host.State; }
		}

		// a fresh engine and no saved account
		internal static AccountService NewGame()
		{
			Assert.NotNull(TestServer.Host);
			EngineHost.Reset();
			// The check comes after the reset, and Delete runs only when a saved account is
			// defined, so no test starts with a saved account.
			if (new AccountDao().Load().IsDefined()) {
				new AccountDao().Delete();
			}
			return new AccountService(new AccountDao(), new TutorialReportStatusDao());
		}

		internal static void Wait()
		{
			// 20 is the limit handed to RunWhileWaiting; a false result fails the test as a
			// request still in flight.
			Assert.True(EngineHost.RunWhileWaiting(20), "a request is still in flight");
		}

		// sign-up as TitleController does: create the account, then log in with it
		internal static Account SignUp(AccountService service, string nickname)
		{
			var created = false;
			// The callbacks only set a flag or fail the test; the flag is checked after Wait has
			// run the engine.
			service.CreateAccount(nickname, () => created = true, e => Assert.Fail("create failed: " + e));
			Wait();
			Assert.True(created);
			var loggedIn = false;
			service.Login(() => loggedIn = true, () => Assert.Fail("login failed"));
			Wait();
			Assert.True(loggedIn);
			// Reads back the account as saved after login, tokens included.
			return new AccountDao().LoadOrException();
		}

		[Fact]
		public void SignUpSavesTheIssuedAccountAndLogsIn()
		{
			var service = NewGame();
			Assert.False(service.Exists());

			var account = SignUp(service, "Alice");

			var user = Server.FindUserByUsername(account.username);
			Assert.Equal("Alice", user.nickname);
			Assert.Equal(user.password, account.password);
			Assert.False(string.IsNullOrEmpty(account.accessToken));
			Assert.False(string.IsNullOrEmpty(account.refreshToken));
			Assert.True(service.Exists());
			Assert.False(service.ExistDownloadResource());
		}

		[Fact]
		public void BadNicknamesAreRefusedAndCreateNothing()
		{
			var service = NewGame();
			Assert.Equal(AccountService.AccountError.EmptyNickname, service.ValidateNickname(""));
			// The limit itself passes and one character more gives LengthOver.
			Assert.Equal(AccountService.AccountError.LengthOver, service.ValidateNickname(new string('a', GlobalSetting.NickNameMaxLength + 1)));
			Assert.Equal(AccountService.AccountError.None, service.ValidateNickname(new string('a', GlobalSetting.NickNameMaxLength)));

			// Counted before the call, to show below that the refused name adds no user on the
			// server.
			var users = Server.Users.Count;
			AccountService.AccountError? error = null;
			service.CreateAccount("badword", () => Assert.Fail("created"), e => error = e);
			Wait();
			// The NGWord refusal comes back through CreateAccount's error callback after Wait.
			Assert.Equal(AccountService.AccountError.NGWord, error);
			Assert.Equal(users, Server.Users.Count);
			Assert.False(service.Exists());
		}

		[Fact]
		public void AnExpiredAccessTokenIsRefreshedAndTheCallGoesThrough()
		{
			var service = NewGame();
			var account = SignUp(service, "Bob");
			// Only the access tokens are made invalid, so the request below succeeds only if it
			// refreshes.
			Server.ExpireAccessTokens();

			ApiDataSimple<User> data = null;
			var request = new UserInfoApiRequest();
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<User>>(res => data = res.GetApiResponse().Data);
			request.Send();
			Wait();

			Assert.NotNull(data);
			Assert.Equal("Bob", data.entry.nickname);
			var refreshed = new AccountDao().LoadOrException();
			Assert.NotEqual(account.accessToken, refreshed.accessToken);
			// The refresh saved a new access token but kept the same refresh token.
			Assert.Equal(account.refreshToken, refreshed.refreshToken);
		}

		[Fact]
		public void TakeOverLogsInAsTheOtherAccountAndAWrongPasswordIsAnInvalidGrant()
		{
			var service = NewGame();
			var mine = SignUp(service, "Carol");
			// Made straight on the server, so the test knows this user's password.
			var other = Server.CreateUser("Dave");

			AccountService.AccountError? error = null;
			service.TakeOver(other.username, "wrong", () => Assert.Fail("took over"), e => error = e);
			Wait();
			Assert.Equal(AccountService.AccountError.InvalidGrant, error);
			// A failed take-over leaves the saved account as it was.
			Assert.Equal(mine.username, new AccountDao().LoadOrException().username);

			var tookOver = false;
			service.TakeOver(other.username, other.password, () => tookOver = true, e => Assert.Fail("take-over failed: " + e));
			Wait();
			Assert.True(tookOver);
			Assert.Equal(other.username, new AccountDao().LoadOrException().username);

			// The saved tokens now act as the other user, so the server answers with Dave's
			// nickname.
			ApiDataSimple<User> data = null;
			var request = new UserInfoApiRequest();
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<User>>(res => data = res.GetApiResponse().Data);
			request.Send();
			Wait();
			Assert.Equal("Dave", data.entry.nickname);
		}
	}
}
