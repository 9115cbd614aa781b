/*
 * Drives the Player through the game's start screens with typed commands, then checks what the
 * screens print, what the test server holds and whether an account file was saved. The PlayerTests
 * base resets the engine and empties the data folder before each test, so every test begins with
 * no account. OpenSignUp takes a test to the open account popup. From there, sign-up either
 * succeeds, fails with a message and saves nothing, or is followed by a restart that logs the
 * saved account in.
 */
using System;
using System.IO;
using System.Linq;
using Moefan.Player;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
	/// <summary>The start as a person plays it: the Player's scenes, frames and typed commands.</summary>
	public class ScreensTests : PlayerTests
	{
		/// <summary>
		/// This file exists only once an account has been saved, so its absence after a failed
		/// sign-up shows nothing was written on the device.
		/// </summary>
		static readonly string AccountFile = Path.Combine(TestEnvironment.DataPath, "DAT", "Db", "Account.dat");

		/// <summary>From the Player's start through Boot, the Title shown and tapped: the account-create popup is open.</summary>
		static void OpenSignUp()
		{
			var server = TestServer.Host;
			// The waits give Boot time to hand over to the Title before the tap that opens the
			// popup.
			Run("scene Boot", "wait 8", "call TitleController.OnMouseDown", "wait 1");
			Assert.Contains("ユーザー登録", Run("texts"));
		}

		[Fact]
		public void BootRunsUntilTheTitleHasStarted()
		{
			Run("scene Boot", "wait 5");
			Assert.Equal("Title", Application.loadedLevelName);
			// TitleController.Start wrote the version after its label
			Assert.Contains(Selririx.Moefan.Managers.GlobalSetting.ApplicationVersion, Run("texts"));
		}

		[Fact]
		public void SignUpFromTheTitlePopupReachesTheFirstTutorialStory()
		{
			OpenSignUp();
			Run("type nickname Taro", "press agreementToggle", "press OK", "wait 30");
			Assert.True(File.Exists(AccountFile));
			Assert.Contains(TestServer.Host.State.Users.Values, u => u.nickname == "Taro");
			Assert.Equal("TutorialStory1", Application.loadedLevelName);
		}

		/// <summary>
		/// An empty name and a name over ten characters fail even with the terms agreed; a valid
		/// name fails when the terms are not agreed.
		/// </summary>
		[Theory]
		[InlineData("", true, "ニックネームを入力してください。")]
		[InlineData("TooLongName", true, "10文字以内")]
		[InlineData("Hana", false, "利用規約に同意してください。")]
		public void SignUpErrorsShowInThePopupAndCreateNothing(string nickname, bool agree, string error)
		{
			OpenSignUp();
			// The server's user count before OK, so an equal count afterwards proves no account
			// reached it.
			var users = TestServer.Host.State.Users.Count;
			Run("type nickname " + nickname);
			if (agree) {
				Run("press agreementToggle");
			}
			Run("press OK", "wait 2");
			Assert.Contains(error, Run("texts"));
			Assert.False(File.Exists(AccountFile));
			Assert.Equal(users, TestServer.Host.State.Users.Count);
		}

		[Fact]
		public void AUserWhoFinishedTheTutorialGoesHome()
		{
			OpenSignUp();
			Run("type nickname Mika", "press agreementToggle", "press OK", "wait 30");
			// Only the server's copy changes; the client sees the cleared tutorial at its next
			// login.
			TestServer.Host.State.Users.Values.Single(u => u.nickname == "Mika").tutorialStatus = "Clear";
			// the next start logs the saved account in
			EngineHost.Reset();
			// Restarts the Player without calling Start(), so no second exception handler is
			// added.
			Host.Start(null);
			Run("scene Title", "wait 4", "call TitleController.OnMouseDown", "wait 30");
			Assert.Equal("Home", Application.loadedLevelName);
		}

		[Fact]
		public void LoadWithProgressReachesItsSceneThroughLoad()
		{
			OpenSignUp();
			Run("type nickname Rin", "press agreementToggle", "press OK", "wait 30");
			// After one wait, the Load scene is showing rather than Home.
			Run("call SceneManager.LoadWithProgress Home", "wait 1");
			Assert.Equal("Load", Application.loadedLevelName);
			// a monster tip card, and the progress slider on its way
			Assert.Matches(@"Load/tipsTitleText: \S", Run("texts"));
			Assert.Matches(@"Load/monsterNameText: \S", Run("texts"));
			var slider = UnityEngine.Object.FindObjectsOfType<Selririx.Moefan.Controllers.Load.LoadStageController>().Single().slider;
			// A value between 0.1 and 0.9 means loading has begun but has not yet finished.
			Assert.InRange(slider.value, 0.1f, 0.9f);
			Run("wait 5");
			Assert.Equal("Home", Application.loadedLevelName);
		}
	}
}
