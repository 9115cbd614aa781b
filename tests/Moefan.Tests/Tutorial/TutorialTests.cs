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
			// New users start at this step; PlayerTests.Dispose sets it back to "Story1".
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
			// In Unity, FindObjectOfType finds only active objects, so a hidden window counts as
			// not shown.
			return UnityEngine.Object.FindObjectOfType<T>() != null;
		}

		internal static bool Pressable(string name)
		{
			// Matched by game object name, so any button of that name counts.
			return UnityEngine.Object.FindObjectsOfType<Button>().Any(b => b.gameObject.name == name);
		}

		/// <summary>
		/// The taps a person makes until the condition holds: the stroking, else the talk window and the part it points
		/// at (a helper's frame: the helper in it), else the next button of the screen shown, a popup's button, the result
		/// screen; writes what the talk window showed to talks; gives the scenes it stopped in (GameStart passes within a tap).
		/// </summary>
		internal static List<string> TapUntil(Func<bool> done, TextWriter talks = null)
		{
			var scenes = new List<string> { Application.loadedLevelName };
			// At most 1000 rounds, so a stuck screen ends the loop and the caller's assert fails.
			for (int i = 0; i < 1000 && !done(); i++) {
				if (Shown<DateOsawariController>()) {
					Run("call DateOsawariController.CharacterClickAction Face");
				} else if (Shown<StoryPlayerController>() || Shown<LimitedTapOverlayController>()) {
					// The texts are read before PressedNext, so talks gets each talk as it was
					// shown.
					var shown = Run("texts", "call StoryPlayerController.PressedNext", "wait 0.5");
					if (talks != null) {
						talks.Write(shown);
					}
					// A friend grid with no closeButton means the talk points at a helper, so the
					// helper's cell is tapped; otherwise the overlay is closed.
					Run(Shown<FriendGridController>() && !Pressable("closeButton") ? "call UserMonsterCellController.OnTap" : "call LimitedTapOverlayController.Close");
				} else {
					// The first of these buttons that shows is pressed, in this order.
					var name = new[] { "nextStepButtons0", "nextButton", "Yes", "OK" }.FirstOrDefault(Pressable);
					Run(name != null ? "press " + name : Shown<BattleResultController>() ? "call BattleResultController.OnTap" : "wait 0.5");
				}
				Run("wait 0.5");
				// A scene is added only when it differs from the last one, so "Load" appears once
				// for each time it is entered.
				if (scenes.Last() != Application.loadedLevelName) {
					scenes.Add(Application.loadedLevelName);
				}
			}
			return scenes;
		}

		[Fact]
		public void ANewUserPlaysTheTutorialFromSignUpToItsEnd()
		{
			SignUp("Story1");
			Assert.Equal("TutorialStory1", Application.loadedLevelName);
			// the first talk: its speaker on the talk window
			Assert.Contains("talkController/tellerName: リネア", Run("texts"));

			// the story, the first battle (its clear fades to the date, no finish sent), the date, the first quest and the
			// second battle, the second quest's team and the third battle, the tutorial's gacha, the monster list
			var talks = new StringWriter();
			var scenes = TapUntil(() => Status() == User.TutorialStatus.Clear && Application.loadedLevelName == "Home", talks);
			Assert.Equal(new[] { "TutorialStory1", "Load", "Battle", "TutorialDate1", "Home", "QuestTop", "Load", "Battle", "BattleResult", "QuestTop",
				"QuestPreparation", "Load", "BattleStory", "Battle", "BattleResult", "Home", "Gacha", "GachaDirector", "GachaResult", "MonsterList", "Home" }, scenes);
			// the first battle's two skill talks, then the second battle's closing talk
			var order = new[] { "次はスキルを使ってみましょう。", "その調子です！", "あとは自由に戦ってみてください！" }.Select(t => talks.ToString().IndexOf("talk: " + t)).ToArray();
			Assert.DoesNotContain(-1, order);
			Assert.Equal(order.OrderBy(i => i), order);
			Assert.Equal("Clear", TestServer.Host.State.Users.Values.Single(u => u.id == UserDataManager.Instance.CurrentUser.id).tutorialStatus);
		}
	}
}
