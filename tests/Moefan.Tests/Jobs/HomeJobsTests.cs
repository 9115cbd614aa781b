using System;
using System.IO;
using System.Linq;
using Moefan.Player;
using Selririx.Moefan.Managers;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
	/// <summary>The jobs a user whose tutorial is finished does from Home, tapped through the Player.</summary>
	public class HomeJobsTests : PlayerTests
	{
		public HomeJobsTests()
		{
			TutorialTests.SignUp("Clear");
		}

		public override void Dispose()
		{
			TestServer.Host.State.AllowPurchaseVerification(false);
			GoogleIAB.TestReset();
			base.Dispose();
		}

		static GameServer.User ServerUser()
		{
			return TestServer.Host.State.Users[UserDataManager.Instance.CurrentUser.id];
		}

		[Fact]
		public void HomeGreetsWithTheLoginBonusLineThenTheLeadersGreeting()
		{
			// the notices, then the day's login bonus with its line in the talk balloon
			Run("call OverlayWebViewWindowController.OnClose", "wait 2");
			Assert.Contains("talkBalloonController/talk: 今日もログインありがとう！", Run("texts"));
			Run("call LoginBonusController.OnCloseButton", "wait 2");
			Assert.Contains("talkBalloonController/talk: おかえりなさい、", Run("texts"));
		}

		[Fact]
		public void ADateSpendsADatePointAndRaisesTheMonstersLove()
		{
			Assert.Equal("Home", Application.loadedLevelName);
			Run("call GlobalMenuController.OnDateButtonDown", "wait 10");
			Assert.Contains("DateTop/datePointText: あと5回", Run("texts"));
			// the leader's love just short of its next level: the date raises it, and the touch play comes between the talks
			var leader = TestServer.Host.State.UserMonstersOf(ServerUser()).First();
			leader.loveExp = leader.nextLoveLevel.exp - 1;
			var love = leader.loveExp;

			Run("call DateTopStageController.OnDateExec", "wait 10");
			Assert.Equal("DateTalk", Application.loadedLevelName);
			Assert.Equal(4, ServerUser().datePoint);

			// the talks, the stroking, the talks after it
			TutorialTests.TapUntil(() => Application.loadedLevelName == "DateResult");
			Assert.Equal("DateResult", Application.loadedLevelName);
			Assert.True(leader.loveExp > love);
			// the result's gauges: the love level the server gave, no error on the way
			Run("wait 10");
			var texts = Run("texts");
			Assert.Contains("DateResult/loveLevelText: 2", texts);
			Assert.DoesNotContain("予期せぬエラー", texts);
			// the love level's bonus popups, then a tap on the screen goes back to the date's top, one date point less
			for (int i = 0; i < 5 && TutorialTests.Pressable("OK"); i++) {
				Run("press OK", "wait 2");
			}
			Run("tap", "wait 5");
			Assert.Equal("DateTop", Application.loadedLevelName);
			Assert.Contains("DateTop/datePointText: あと4回", Run("texts"));
		}

		[Fact]
		public void AStoneGachaDrawShowsItsDirectionAndTheMonsterGot()
		{
			var monsters = TestServer.Host.State.UserMonstersOf(ServerUser()).Count();
			Run("call GlobalMenuController.OnGachaButtonDown", "wait 10", "call GachaPanelController#0.OnTap", "wait 1");
			Assert.Contains("魔鉱石を使用してガチャを回しますか？", Run("texts"));
			Run("press PremiumSummon", "wait 5");
			Assert.Equal("GachaDirector", Application.loadedLevelName);
			Assert.Equal(29, ServerUser().wallet.freeStone);

			// the direction's taps, then the result
			TutorialTests.TapUntil(() => Application.loadedLevelName == "GachaResult");
			Assert.Equal("GachaResult", Application.loadedLevelName);
			Assert.Equal(monsters + 1, TestServer.Host.State.UserMonstersOf(ServerUser()).Count());
		}

		[Fact]
		public void TheFriendPointGachaRefusesWhenPointsAreShortAndDrawsWithThem()
		{
			Run("call GlobalMenuController.OnGachaButtonDown", "wait 10", "call GachaPanelController#1.OnTap", "wait 1");
			Assert.Contains("所持フレンドポイントが不足しているためガチャを回せません。", Run("texts"));
			Run("press OK", "wait 1");

			// the points a quest's helper brings; the gacha list read again
			ServerUser().gachaPoint = 5;
			var monsters = TestServer.Host.State.UserMonstersOf(ServerUser()).Count();
			Run("call GlobalMenuController.OnGachaButtonDown", "wait 10", "call GachaPanelController#1.OnTap", "wait 1");
			Assert.Contains("フレンドポイントを使用してガチャを回しますか？", Run("texts"));
			Run("press Summon", "wait 5");
			Assert.Equal("GachaDirector", Application.loadedLevelName);
			Assert.Equal(0, ServerUser().gachaPoint);
			Assert.Equal(monsters + 1, TestServer.Host.State.UserMonstersOf(ServerUser()).Count());
		}

		/// <summary>The next start: the saved account logs in and the data is synced again.</summary>
		static void Restart()
		{
			EngineHost.Reset();
			Host.Start(null);
			Run("scene Title", "wait 4", "call TitleController.OnMouseDown", "wait 30");
			// the day's login bonus closed: Home then fetches the present box
			Run("call LoginBonusController.OnCloseButton", "wait 3", "press OK", "wait 3");
		}

		[Fact]
		public void PresentsAreReceivedOneAndAllAndShownInTheHistory()
		{
			var user = ServerUser();
			var presents = Enumerable.Range(0, 3).Select(i => TestServer.Host.State.AddPresent(user.id, "Stone", 0, 10, "魔鉱石")).ToList();
			// two run out within the day: one in hours, one in minutes
			presents[1].expiryTime = GameServer.State.Format(DateTime.Now.AddHours(5).AddMinutes(30));
			presents[2].expiryTime = GameServer.State.Format(DateTime.Now.AddMinutes(30).AddSeconds(30));
			Restart();
			Run("call GlobalMenuController.ShowPresentBox", "wait 2");
			// the day's login bonus is there too
			var box = Run("texts");
			Assert.Equal(3, box.Split('\n').Count(l => l.Contains("itemName: 魔鉱石")));
			Assert.Contains("itemExpiry: あと5時間", box);
			Assert.Contains("itemExpiry: あと30分", box);

			// one, then all
			Run("press receiveButton", "wait 2");
			Assert.Equal(40, ServerUser().wallet.freeStone);
			Assert.Equal(2, Run("texts").Split('\n').Count(l => l.Contains("itemName: 魔鉱石")));
			Run("press allReceiveButton", "wait 2");
			Assert.Contains("3件のプレゼントを受け取りました", Run("texts"));
			Run("press OK", "wait 2");
			Assert.Equal(60, ServerUser().wallet.freeStone);
			Assert.DoesNotContain(TestServer.Host.State.Presents, p => p.userId == user.id);

			Run("press historyButton", "wait 2");
			var history = Run("texts");
			Assert.Contains("labelText: 受け取り履歴", history);
			Assert.Equal(3, history.Split('\n').Count(l => l.Contains("historyCellPrefab(Clone)/itemName: 魔鉱石")));
			// back to the box with the button: the back key then closes the box
			Run("press historyButton", "wait 1", "call AndroidBackKeyManager.ExecBackKeyAction", "wait 1");
			Assert.False(TutorialTests.Shown<Selririx.Moefan.Controllers.PresentBox.PresentBoxController>());
		}

		[Fact]
		public void ACampaignsSerialCodeGrantsItsPresentOnceAndIsRefusedTheSecondTime()
		{
			Run("press optionButton", "wait 2", "call GameConfigController.OnClickSerialCode", "wait 5");
			Assert.Equal("SerialCode", Application.loadedLevelName);
			var presents = TestServer.Host.State.Presents.Count(p => p.userId == ServerUser().id);

			Run("type inputField MOEFAN-START", "press submitButton", "wait 2");
			Assert.Contains("報酬をGETしました。", Run("texts"));
			Assert.Equal(presents + 1, TestServer.Host.State.Presents.Count(p => p.userId == ServerUser().id));

			// the same code again
			Run("press OK", "wait 1", "type inputField MOEFAN-START", "press submitButton", "wait 2");
			Assert.Contains(Selririx.Moefan.Data.Api.SerialCodeRegisterApiRequest.ErrorWordRegistered, Run("texts"));
			Assert.Equal(presents + 1, TestServer.Host.State.Presents.Count(p => p.userId == ServerUser().id));
		}

		[Fact]
		public void OptionsSaveTheVolumesOnTheDeviceAndChangeTheNickname()
		{
			Run("press optionButton", "wait 2");
			var volume = GameConfigManager.Instance.CurrentGameConfig.VolumeBGM;
			// a change cancelled is not saved when the window closes
			Run("type sliderBGM 0.5", "call GameConfigController.OnCancel", "call GameConfigController.OnClose", "wait 2");
			Assert.Equal(volume, GameConfigManager.Instance.CurrentGameConfig.VolumeBGM);
			// the BGM slider dragged down, the window closed
			Run("press optionButton", "wait 2");
			Run("type sliderBGM 0.25", "call GameConfigController.OnClose", "wait 2");
			Assert.Equal(0.25f, new Selririx.Moefan.Data.Dao.GameConfigDao().Load().Get().VolumeBGM);

			Run("press optionButton", "wait 2", "type nicknameField Hikari", "call GameConfigController.OnChangeNickname", "wait 2");
			Assert.Contains("ニックネームの変更が完了しました。", Run("texts"));
			Assert.Equal("Hikari", ServerUser().nickname);
		}

		[Fact]
		public void HelpListsTheServersTipsAndShowsOneAndGoesBack()
		{
			Run("press optionButton", "wait 2", "call GameConfigController.OnOpenHelp", "wait 2");
			var list = Run("texts");
			Assert.Contains("categoryLabelPrefab(Clone): クエスト", list);
			Assert.Contains("helpButtonPrefab(Clone): 魔鉱石の使い道", list);

			// the last tip tapped, then back to the list
			Run("press helpButtonPrefab(Clone)", "wait 1");
			Assert.Contains("contentBodyText: 魔鉱石はガチャやコンティニューに使えます。", Run("texts"));
			var help = UnityEngine.Object.FindObjectOfType<Selririx.Moefan.Controllers.GameConfig.HelpWindowController>();
			Assert.True(help.contentViewAllObject.activeSelf);
			Run("call HelpWindowController.OnBack", "wait 1");
			Assert.False(help.contentViewAllObject.activeSelf);
		}

		[Fact]
		public void TheNoticesOpenInTheWebViewFromTheServerAndClose()
		{
			var shown = UnityEngine.Object.FindObjectsOfType<UniWebView>().Length;
			Run("call GlobalMenuController.OnNoticeButtonDown", "wait 2");
			var page = UnityEngine.Object.FindObjectsOfType<UniWebView>().Last();
			Assert.Contains("精霊召喚開催中", page.html);
			// the page's links go through the game
			Assert.Contains("uniwebview://link?url=", page.html);

			Run("call OverlayWebViewWindowController.OnClose", "wait 2");
			Assert.True(page == null);
			Assert.Equal(shown, UnityEngine.Object.FindObjectsOfType<UniWebView>().Length);
		}

		[Fact]
		public void WithStonesShortTheGachaOffersPaymentWhereAnUnpaidPurchaseGrantsNothing()
		{
			var user = ServerUser();
			user.wallet.freeStone = 0;
			Restart();
			Run("call GlobalMenuController.OnGachaButtonDown", "wait 10", "call GachaPanelController#0.OnTap", "wait 1");
			Assert.Contains("魔鉱石を購入しますか?", Run("texts"));

			// the age check, then the item list
			Run("press Yes", "wait 1");
			Assert.Contains("あなたの年齢確認", Run("texts"));
			Run("call PaymentAgeConfirmController.OnTap20toXX", "wait 3");
			Assert.Contains("descriptionText: 魔鉱石10個", Run("texts"));

			// the billing answers unpaid
			Run("press buyButton", "wait 3");
			Assert.Contains("購入に失敗しました。", Run("texts"));
			Assert.Equal(0, ServerUser().wallet.stone + ServerUser().wallet.freeStone);
		}

		[Fact]
		public void APaidAndVerifiedPurchaseCreditsItsStones()
		{
			Run("call GlobalMenuController.OnAddMagicalStoneButtonDown", "wait 1", "call PaymentAgeConfirmController.OnTap20toXX", "wait 3");
			// the test's own allowance: the store takes the payment and the server verifies it
			GoogleIAB.TestAllowNextPurchase();
			TestServer.Host.State.AllowPurchaseVerification(true);
			Run("press buyButton", "wait 3");
			Assert.Contains("購入が完了しました。", Run("texts"));
			// the last item of the list was bought
			var coin = TestServer.Host.State.Seed.PaymentItems.Last().coin;
			Assert.Equal(coin, ServerUser().wallet.stone);
			Assert.Equal(coin, UserDataManager.Instance.CurrentUser.wallet.stone);
		}

		[Fact]
		public void APurchasePaidButNotVerifiedIsRestoredWhenAQuestIsResumed()
		{
			// the store takes the payment, the server does not verify it yet: nothing credited, the purchase stays pending
			Run("call GlobalMenuController.OnAddMagicalStoneButtonDown", "wait 1", "call PaymentAgeConfirmController.OnTap20toXX", "wait 3");
			GoogleIAB.TestAllowNextPurchase();
			Run("press buyButton", "wait 3");
			Assert.Contains(Selririx.Moefan.Data.Api.AndroidPaymentFinishApiRequest.ErrorWordOrderVerifyFailed.Replace("\n", "\\n"), Run("texts"));
			Assert.Equal(0, ServerUser().wallet.stone);

			// the next start finds a quest to resume and restores the purchase first
			QuestTransactionTests.StartQuest(101, TestServer.Host.State.UserMonstersOf(ServerUser()).First().id);
			TestServer.Host.State.AllowPurchaseVerification(true);
			EngineHost.Reset();
			Host.Start(null);
			Run("scene Title", "wait 4", "call TitleController.OnMouseDown", "wait 30");
			Assert.Contains("購入途中の情報が存在しますので、復元を開始します。", Run("texts"));
			Run("press OK", "wait 5");
			Assert.Equal(TestServer.Host.State.Seed.PaymentItems.Last().coin, ServerUser().wallet.stone);
		}
	}
}
