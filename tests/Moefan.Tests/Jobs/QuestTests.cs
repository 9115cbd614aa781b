using System;
using System.IO;
using System.Linq;
using Moefan.Player;
using Selririx.Moefan.Controllers.BattleResult;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
	/// <summary>The quest loop of a user past the tutorial, played from the Player: Home, QuestTop, QuestPreparation, Battle, BattleResult.</summary>
	public class QuestTests : PlayerTests
	{
		public QuestTests()
		{
			// Each test starts as a user past the tutorial, at Home.
			TutorialTests.SignUp("Clear");
		}

		static GameServer.User ServerUser()
		{
			// Single throws unless exactly one server user has the client's id.
			return TestServer.Host.State.Users.Values.Single(u => u.id == UserDataManager.Instance.CurrentUser.id);
		}

		/// <summary>Home's main quest button, the first area, the last quest of its list.</summary>
		static void ToQuest()
		{
			Run("call GlobalMenuController.OnMainQuestButtonDown", "wait 10", "call AreaCellController.OnTap", "wait 3",
				"call QuestCellController.OnTap", "wait 5");
		}

		/// <summary>The helper, a member for the leader's place, the start; the battle runs to its result (the taps
		/// given made first).</summary>
		static void PlayToResult(params string[] taps)
		{
			ToQuest();
			// The helper's cell first, then the member select, where a monster is tapped for the
			// leader's place.
			Run("call UserMonsterCellController.OnTap", "wait 3", "call QuestPreparationConfirmController.OnMemberSelect", "wait 3",
				"call UserMonsterCellController.OnTap", "wait 1", "call QuestPreparationMemberSelectController.OnMemberSelectCommit", "wait 2",
				"call QuestPreparationConfirmController.OnBattleStart", "wait 10");
			// the quest's begin story, not read yet, before its battle
			Assert.Contains("森の入口へ向かいましょう。", Run("texts"));
			TapThroughStory();
			Assert.Equal("Battle", Application.loadedLevelName);
			Run(taps);
			// At most 60 waits of 5 seconds; the caller's asserts fail if the battle never reaches
			// its result.
			for (int i = 0; i < 60 && Application.loadedLevelName != "BattleResult"; i++) {
				Run("wait 5");
			}
		}

		/// <summary>Taps on the result, the monsters got and the mission's popup, until that button shows (the mission's OK, the helper's friend request's Yes).</summary>
		static void TapToPopup(string button)
		{
			// Up to 10 rounds; each presses nextStepButtons0, else OK, else taps the result, until
			// the button asked for shows.
			for (int i = 0; i < 10 && !TutorialTests.Pressable(button); i++) {
				Run(TutorialTests.Pressable("nextStepButtons0") ? "press nextStepButtons0" : TutorialTests.Pressable("OK") ? "press OK" : "call BattleResultController.OnTap", "wait 3");
			}
		}

		/// <summary>The quest's end story, tapped through.</summary>
		static void TapThroughStory()
		{
			for (int i = 0; i < 10 && TutorialTests.Shown<StoryPlayerController>(); i++) {
				Run("call StoryPlayerController.PressedNext", "wait 1");
			}
			// The wait lets the next scene load after the last talk.
			Run("wait 5");
		}

		[Fact]
		public void QuestTopShowsTheAreasAndTheirQuestsAndAQuestOpensItsPreparation()
		{
			Assert.Equal("Home", Application.loadedLevelName);
			Run("call GlobalMenuController.OnMainQuestButtonDown", "wait 10");
			Assert.Equal("QuestTop", Application.loadedLevelName);
			Assert.Contains("areaCellPrefab(Clone)/nameText: はじまりの森", Run("texts"));
			Run("call AreaCellController.OnTap", "wait 3");
			Assert.Contains("questCellPrefab(Clone)/nameText: 森の入口", Run("texts"));
			// the normal quests' button draws the list again, each quest once
			Run("call QuestTopController.OnNormalQuestButton", "wait 3");
			// Exactly one line, so drawing the list again adds no second cell for the quest.
			Assert.Single(Run("texts").Split('\n'), l => l.Contains("questCellPrefab(Clone)/nameText: 森の入口"));
			Run("call QuestCellController.OnTap", "wait 5");
			Assert.Equal("QuestPreparation", Application.loadedLevelName);
			// the helpers the server offers
			Assert.Contains("friendCharacterCellPrefab(Clone)/nameText: ", Run("texts"));
		}

		[Fact]
		public void AQuestStartedWithAHelperAndATeamIsWonAndTheServerGrantsItsRewards()
		{
			PlayToResult();
			Assert.Equal("BattleResult", Application.loadedLevelName);
			// The server's object, read once; it also shows changes made by later taps.
			var user = ServerUser();
			// the finish the server checked (waves and their sigs): the quest cleared, its gold and a point spent
			Assert.Contains(101L, user.clearedQuestIds);
			// The 10,000 a new user starts with plus the quest's gold.
			Assert.Equal(10100L, user.gold);
			Assert.Equal(18, user.questPoint);
			Assert.Contains("areaNameText: はじまりの森(ノーマル)森の入口", Run("texts"));
			// the leader's exp gauge runs up to the level the server gave it
			Assert.Contains("characterLabelPrefab(Clone)/levelText: 2", Run("wait 10", "texts"));

			// the quest's mission, completed by the win, and its reward monster
			TapToPopup("OK");
			var popup = Run("texts");
			Assert.Contains("titleText: ミッション達成", popup);
			Assert.Contains("missionResultPopupWindowPrefab(Clone)/nameText: 森の入口をクリアする", popup);
			Assert.Contains(1L, user.completedMissionIds);
			Assert.Contains(11L, user.ownedMonsterIds);

			// one more: the same quest's preparation, after its end story
			TapToPopup("Yes");
			// No declines the friend request, so no petition is sent on this path.
			Run("press No", "wait 2", "call BattleResultController.OnTap", "wait 3", "call BattleResultController.OnTouchOneMoreButton", "wait 8");
			TapThroughStory();
			Assert.Equal("QuestPreparation", Application.loadedLevelName);
		}

		[Fact]
		public void ABattleIsWonWithASkillChosenByHand()
		{
			// the first monster's first skill (the team's speed) chosen, its cut-in played
			PlayToResult("call PlayerMonsterController#0.OnTap", "wait 0.5", "call PlayerSkillController#0.OnMouseDown", "wait 5");
			Assert.Equal("BattleResult", Application.loadedLevelName);
			Assert.Contains(101L, ServerUser().clearedQuestIds);
			Assert.Empty(Exceptions);
		}

		[Fact]
		public void TheResultSendsTheHelperAFriendRequestAndLeadsThroughTheQuestsEndStoryToQuestTop()
		{
			PlayToResult();
			TapToPopup("Yes");
			Assert.Contains("さんにフレンド申請しますか？", Run("texts"));
			Run("press Yes", "wait 3");
			var me = UserDataManager.Instance.CurrentUser.id;
			Assert.Contains(TestServer.Host.State.Petitions, p => p.fromUserId == me);
			Run("press OK", "wait 2", "call BattleResultController.OnTap", "wait 3", "call BattleResultController.OnTouchOtherQuestButton", "wait 8");
			// the quest's end story, then the quest list with the next quest open
			Assert.Equal("BattleStory", Application.loadedLevelName);
			TapThroughStory();
			Assert.Equal("QuestTop", Application.loadedLevelName);
			Assert.Contains("questCellPrefab(Clone)/nameText: 森の小道", Run("texts"));
		}

		/// <summary>The user as the client last read it: its quest points spent, that many stones left (as the server has it).</summary>
		static void SpendAllQuestPoints(long stones)
		{
			// Only the client's cached user changes; the server keeps its own values, which the
			// test sets.
			var user = UserDataManager.Instance.CurrentUser;
			user.questPoint = 0;
			user.wallet.stone = 0;
			user.wallet.freeStone = stones;
		}

		[Fact]
		public void QuestPointsShortAreRecoveredWithStonesElseThePaymentWindowOpens()
		{
			var user = ServerUser();
			user.questPoint = 0;
			// questPointAt set to now, so no points come back over time before the check.
			user.questPointAt = DateTime.Now;
			user.wallet.freeStone = 5;
			SpendAllQuestPoints(5);
			ToQuest();
			Assert.Contains("魔力が足りません", Run("texts"));
			Run("press Yes", "wait 3");
			Assert.Contains("回復しました", Run("texts"));
			// The recovery spent all 5 free stones.
			Assert.Equal(0L, user.wallet.freeStone);
			Run("press OK", "wait 5");
			Assert.Equal("QuestPreparation", Application.loadedLevelName);

			// no stones left: the offer to buy opens the payment window
			user.questPoint = 0;
			user.questPointAt = DateTime.Now;
			SpendAllQuestPoints(0);
			ToQuest();
			Run("press Yes", "wait 2");
			Assert.Contains("魔鉱石が足りません", Run("texts"));
			Run("press Yes", "wait 3");
			// the payment window asks the age first
			Assert.Contains("あなたの年齢確認", Run("texts"));
		}
		[Fact]
		public void AFullMonsterBoxOpensTheExtendWindowAndStonesExtendIt()
		{
			var user = ServerUser();
			// The box's limit set to 4 on both sides, the four monsters a new user owns, so the
			// box is full.
			user.maxMonsterStockCount = 4;
			UserDataManager.Instance.CurrentUser.maxMonsterStockCount = 4;
			ToQuest();
			Assert.Contains("キャラクター枠が一杯のため、クエストに行けません。", Run("texts"));
			Run("call OverMaxMonsterStockWindowController.ExtendMaxMonster", "wait 2", "press Yes", "wait 3");
			Assert.Contains("拡張しました", Run("texts"));
			// The limit went from 4 to 9.
			Assert.Equal(9, user.maxMonsterStockCount);
			Assert.Equal(25L, user.wallet.freeStone);
			// the quest goes on
			Run("press OK", "wait 5");
			Assert.Equal("QuestPreparation", Application.loadedLevelName);
		}

		[Fact]
		public void TheLockedSpecialAreaOpensWithItsKey()
		{
			Run("call GlobalMenuController.OnSpecialQuestButtonDown", "wait 10");
			Assert.Contains("areaCellPrefab(Clone)/nameText: 竜の洞窟", Run("texts"));
			Run("call AreaCellController.OnTap", "wait 3");
			Assert.Contains("エリアを開けるための鍵がありません。", Run("texts"));
			Run("press OK", "wait 1");

			// the key got (as on the first clear of the forest's last quest); the quest data read again
			var user = ServerUser();
			user.areaKeys[1] = 1;
			// Without this the client keeps its earlier quest data and the area still shows as
			// locked.
			QuestService.ReserveUpdate();
			Run("call GlobalMenuController.OnSpecialQuestButtonDown", "wait 10", "call AreaCellController.OnTap", "wait 3");
			Assert.Contains("鍵を使用してエリアを開けますか？", Run("texts"));
			Run("press Yes", "wait 5");
			// Opening the area used the key up.
			Assert.Equal(0, user.areaKeys[1]);
			Assert.True(user.unlockedAreas.ContainsKey(2));
			Assert.Contains("questCellPrefab(Clone)/nameText: 洞窟の入口", Run("texts"));
			Run("call QuestCellController.OnTap", "wait 5");
			Assert.Equal("QuestPreparation", Application.loadedLevelName);
		}
	}
}
