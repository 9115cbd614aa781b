using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Moefan.Player;
using Selririx.Moefan.Controllers.BattleResult;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Controllers.QuestPreparation;
using Selririx.Moefan.Controllers.Tutorial;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Moefan.Tests
{
	/// <summary>The tutorial as a new user plays it from the Player, on the data files in src/Resources/Jsons/Tutorial.</summary>
	public class TutorialTests : PlayerTests
	{
		/// <summary>A new user signs up at the title, from the Player's start through Boot; the server starts the user at that step of the tutorial.</summary>
		internal static void SignUp(string step)
		{
			TestServer.Host.State.NewUserTutorialStatus = step;
			Run("scene Boot", "wait 8", "call TitleController.OnMouseDown", "wait 1",
				"type nickname Sora", "press agreementToggle", "press OK", "wait 30");
		}

		static User.TutorialStatus Status()
		{
			return UserDataManager.Instance.CurrentUser.tutorialStatus;
		}

		internal static bool Shown<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectOfType<T>() != null;
		}

		internal static bool Pressable(string name)
		{
			return UnityEngine.Object.FindObjectsOfType<Button>().Any(b => b.gameObject.name == name);
		}

		/// <summary>
		/// The taps a person makes until the condition holds: the stroking, else the talk window and the part it points
		/// at, else the next button of the screen shown, a popup's button, the result screen; gives the scenes it stopped
		/// in (GameStart passes within a tap).
		/// </summary>
		internal static List<string> TapUntil(Func<bool> done)
		{
			var scenes = new List<string> { Application.loadedLevelName };
			for (int i = 0; i < 300 && !done(); i++) {
				if (Shown<DateOsawariController>()) {
					Run("call DateOsawariController.CharacterClickAction Face");
				} else if (Shown<StoryPlayerController>() || Shown<LimitedTapOverlayController>()) {
					Run("call StoryPlayerController.PressedNext", "wait 0.5", "call LimitedTapOverlayController.Close");
				} else {
					var name = new[] { "nextStepButtons0", "nextButton", "Yes", "OK" }.FirstOrDefault(Pressable);
					Run(name != null ? "press " + name : Shown<BattleResultController>() ? "call BattleResultController.OnTap" : "wait 0.5");
				}
				Run("wait 0.5");
				if (scenes.Last() != Application.loadedLevelName) {
					scenes.Add(Application.loadedLevelName);
				}
			}
			return scenes;
		}

		[Fact]
		public void ANewUsersFirstStoryPlaysToItsEndAndTheFirstBattleFollows()
		{
			SignUp("Story1");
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
			Assert.Equal(User.TutorialStatus.Battle1, Status());
			Run("wait 10");
			Assert.Equal("Battle", Application.loadedLevelName);
		}

		[Fact]
		public void TheFirstBattleIsWonThroughItsTalksAndSkillSelections()
		{
			SignUp("Battle1");
			Assert.Equal("Battle", Application.loadedLevelName);
			Assert.Contains("talk: バトルが始まりました！", Run("texts"));

			// the clear: the battle's script marks the step done
			TapUntil(() => Status() == User.TutorialStatus.Date1);
			Assert.Equal(User.TutorialStatus.Date1, Status());
		}

		[Fact]
		public void TheDateAndTheFirstQuestLeadThroughTheSecondBattleToTheSecondQuest()
		{
			SignUp("Date1");
			Assert.Equal("TutorialDate1", Application.loadedLevelName);

			// the talk, the stroking, the talks after it; Home1's talk points at the main quest button, Quest1's at the
			// area and the quest; the second battle, its result
			var scenes = TapUntil(() => Application.loadedLevelName == "QuestTop" && Status() == User.TutorialStatus.Quest2);
			Assert.Equal(new[] { "TutorialDate1", "Home", "QuestTop", "Load", "Battle", "BattleResult", "QuestTop" }, scenes);
			Assert.Equal(User.TutorialStatus.Quest2, Status());
		}

		[Fact]
		public void TheSecondQuestsTeamIsMadeAndTheThirdBattleLeadsHome()
		{
			SignUp("Quest2");
			// Quest2's talk points at the first quest; the team screen's first talk, then a tap on the helper it points at
			TapUntil(() => Application.loadedLevelName == "QuestPreparation");
			Assert.Equal(User.TutorialStatus.TeamOrganization1, Status());
			Run("wait 2", "call StoryPlayerController.PressedNext", "wait 2");
			Assert.True(Shown<FriendGridController>());
			Run("call UserMonsterCellController.OnTap", "wait 1");

			// the team screen's talks and buttons, the quest's begin story, the third battle, its result, Home2's talk
			var scenes = TapUntil(() => Application.loadedLevelName == "Home" && Shown<StoryPlayerController>());
			Assert.Equal(new[] { "QuestPreparation", "Load", "BattleStory", "Battle", "BattleResult", "Home" }, scenes);
			Assert.Equal(User.TutorialStatus.Home2, Status());
		}

		[Fact]
		public void TheTutorialsGachaAndTheMonsterListEndTheTutorial()
		{
			SignUp("Home2");
			// Home2's talks point at the gacha button, Gacha1's at the gacha and its popup's button; the draw, the result's
			// talk points at the menu's monster list; the monster list's talks, the detail window, the leader's choice
			var scenes = TapUntil(() => Status() == User.TutorialStatus.Clear && Application.loadedLevelName == "Home");
			Assert.Equal(new[] { "Home", "Gacha", "GachaDirector", "GachaResult", "MonsterList", "Home" }, scenes);
			Assert.Equal("Clear", TestServer.Host.State.Users.Values.Single(u => u.id == UserDataManager.Instance.CurrentUser.id).tutorialStatus);
		}
	}
}
