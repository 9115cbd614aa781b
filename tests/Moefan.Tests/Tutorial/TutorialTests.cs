using System;
using System.IO;
using Moefan.Player;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
	/// <summary>The tutorial as a new user plays it from the Player, on the data files in src/Resources/Jsons/Tutorial.</summary>
	public class TutorialTests : IDisposable
	{
		public TutorialTests()
		{
			// a device with nothing saved yet
			EngineHost.Reset();
			foreach (var dir in Directory.GetDirectories(TestEnvironment.DataPath)) {
				Directory.Delete(dir, true);
			}
			Host.Start(null);
		}

		public void Dispose()
		{
			EngineHost.Reset();
		}

		static string Run(params string[] commands)
		{
			var output = new StringWriter();
			foreach (var command in commands) {
				Host.Execute(command, output);
			}
			return output.ToString();
		}

		[Fact]
		public void ANewUsersFirstStoryPlaysToItsEndAndTheFirstBattleFollows()
		{
			var server = TestServer.Host;
			Run("scene Title", "wait 4", "call TitleController.OnMouseDown", "wait 1",
				"type nickname Sora", "press agreementToggle", "press OK", "wait 30");
			Assert.Equal("TutorialStory1", Application.loadedLevelName);
			// the first talk: its speaker on the talk window
			Assert.Contains("talkController/tellerName: リネア", Run("texts"));

			// a tap on the talk window for each line, until the story is over
			int taps = 0;
			while (Application.loadedLevelName == "TutorialStory1" && taps < 10) {
				Run("call StoryPlayerController.PressedNext", "wait 1");
				taps++;
			}
			Assert.Equal(4, taps);
			Assert.Equal(User.TutorialStatus.Battle1, UserDataManager.Instance.CurrentUser.tutorialStatus);
			Run("wait 10");
			Assert.Equal("Battle", Application.loadedLevelName);
		}
	}
}
