using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Moefan.Player;
using Selririx.Moefan.Controllers.Album;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Moefan.Tests
{
	/// <summary>The monster box jobs from Home, as a user whose tutorial is finished plays them from the Player.</summary>
	public class MonsterBoxTests : PlayerTests
	{
		/// <summary>
		/// The server's record of the user the client is logged in as, looked up by the client's
		/// current id, so asserts on it read the server's state.
		/// </summary>
		static GameServer.User User()
		{
			return TestServer.Host.State.Users[Selririx.Moefan.Managers.UserDataManager.Instance.CurrentUser.id];
		}

		/// <summary>The user's monster on the server of that seed monster id.</summary>
		static GameServer.UserMonster Owned(long monsterId)
		{
			// Null once that monster is gone (sold or fed as a material), which the asserts below
			// rely on; with several of one seed monster, the first is given.
			return TestServer.Host.State.UserMonstersOf(User()).FirstOrDefault(m => m.monster.id == monsterId);
		}

		/// <summary>A tap on the list's cell that shows that user monster: the K-th cell.</summary>
		static void TapCell(GameServer.UserMonster monster)
		{
			// Only the grid's cells, in their order in the grid, so K counts the cells as they
			// sit; FindIndex gives -1 when no cell shows that monster.
			var cells = UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>().Where(c => c.name == "gridCellPrefab(Clone)").OrderBy(c => c.transform.GetSiblingIndex()).ToList();
			TutorialTests.Run("press gridCellPrefab(Clone)#" + cells.FindIndex(c => c.WrappedUserMonster.UserMonster.id == monster.id), "wait 1");
		}

		/// <summary>A finished user at Home (a new one starting with those monsters, if given) opens the monster menu and one of its screens.</summary>
		static void OpenFromHome(string button, List<long> starters = null)
		{
			// A test already at Home keeps its user; only otherwise is a new one signed up.
			if (Application.loadedLevelName != "Home") {
				var seed = TestServer.Host.State.Seed;
				var usual = seed.StarterMonsterIds;
				// The starters are swapped only for this sign-up and restored in finally, so later
				// sign-ups get the usual ones even if this one throws.
				seed.StarterMonsterIds = starters ?? usual;
				try {
					TutorialTests.SignUp("Clear");
				} finally {
					seed.StarterMonsterIds = usual;
				}
			}
			Assert.Equal("Home", Application.loadedLevelName);
			TutorialTests.Run("call GlobalMenuController.OnMonsterButtonDown", "wait 1", "call SubCommandController." + button, "wait 8");
			// the screen's first-time talk
			for (int i = 0; i < 20 && TutorialTests.Shown<Selririx.Moefan.Controllers.Common.Story.StoryPlayerController>(); i++) {
				TutorialTests.Run("call StoryPlayerController.PressedNext", "wait 1");
			}
		}

		[Fact]
		public void TheBoxProtectsChoosesTheLeaderAndSellsForGold()
		{
			OpenFromHome("OnMonsterListButtonDown");
			Assert.Equal("MonsterList", Application.loadedLevelName);
			// Seed monsters 2, 3 and 10 are among the four a new user owns.
			var aqua = Owned(2);
			var sylph = Owned(3);
			var spirit = Owned(10);

			// アクア's detail: protected
			TapCell(aqua);
			TutorialTests.Run("call UserMonsterDetailWindowController.OnChangeProtection", "wait 2", "call UserMonsterDetailWindowController.OnCloseButton", "wait 2");
			// aqua is the server's object, so this checks that the server stored the protection.
			Assert.True(aqua.protection);

			// シルフ as the leader
			TutorialTests.Run("call MonsterCatalogController.OnChangeSelectLeaderMonsterMode", "wait 1");
			TapCell(sylph);
			TutorialTests.Run("call MonsterCatalogSelectLeaderController.OnSettingExec", "wait 2", "press OK", "wait 2");
			Assert.Equal(sylph.id, User().leaderUserMonsterId);

			// the protected アクア can't be chosen; 強化の精 is sold for gold
			TutorialTests.Run("call MonsterCatalogController.OnChangeSellMode", "wait 1");
			// The tap on the protected monster must not select it; Owned(2) below checks it was
			// not sold.
			TapCell(aqua);
			TapCell(spirit);
			TutorialTests.Run("call MonsterCatalogSellController.OnSellExec", "wait 2", "call MonsterSellConfirmOverlayWindowController.OnOk", "wait 3");
			Assert.Null(Owned(10));
			Assert.NotNull(Owned(2));
			// More than the 10,000 gold a new user starts with; the client's cached gold must
			// agree with the server.
			Assert.True(User().gold > 10000);
			Assert.Equal(User().gold, Selririx.Moefan.Managers.UserDataManager.Instance.CurrentUser.gold);
		}

		[Fact]
		public void ASortOfABoxHoldingEverySeededMonsterKeepsEveryCellInTheNewOrder()
		{
			// a new user starting with every monster a user can hold
			var seed = TestServer.Host.State.Seed;
			// Every monster that is not an Enemy, each as a starter, fills the box with one of
			// each.
			OpenFromHome("OnMonsterListButtonDown", seed.Monsters.Values.Where(m => m.category != "Enemy").Select(m => m.id).ToList());
			var list = UnityEngine.Object.FindObjectsOfType<Selririx.Moefan.Controllers.Common.UserMonsterListController>().Single();
			var count = TestServer.Host.State.UserMonstersOf(User()).Count();
			Assert.Equal(seed.Monsters.Values.Count(m => m.category != "Enemy"), count);
			foreach (var kind in new[] { "Rarity", "Level", "Element" }) {
				TutorialTests.Run("call MonsterList" + kind + "SortController.OnTap", "wait 3");
				// the sorted monsters' cells, each once, in the grid in that order
				Assert.Equal(list.UserMonsters.Select(m => m.UserMonster.id), list.Cells.Select(c => c.WrappedUserMonster.UserMonster.id));
				Assert.Equal(count, list.Cells.Count);
				var places = list.Cells.Select(c => c.transform.GetSiblingIndex()).ToList();
				// Sibling indexes ascending means the grid's order is the list's order.
				Assert.Equal(places.OrderBy(i => i), places);
				Assert.All(list.Cells, c => Assert.Same(list.monsterCellGridObject.transform, c.transform.parent));
			}
			// by element: fire, water, air and earth in that order
			var elements = list.UserMonsters.Select(m => Array.IndexOf(new[] { "Fire", "Water", "Air", "Earth" }, m.UserMonster.monster.element)).ToList();
			Assert.Equal(elements.OrderBy(e => e), elements);

			// the detail of フレアリア, a rarity-4 monster: a rarity mark for each
			TapCell(Owned(5));
			Assert.Contains("monsterStatusSetController/characterName: フレアリア", TutorialTests.Run("texts"));
			TutorialTests.Run("call UserMonsterDetailWindowController.OnCloseButton", "wait 2");
			Assert.Empty(Exceptions);
		}

		/// <summary>On the enhancement screen: フレア as the base, every other monster as a material, then the confirmation
		/// (before it, the server's gold set to that amount, if any); the gold the confirmation asks.</summary>
		static long Enhance(long? serverGold, List<long> starters = null)
		{
			OpenFromHome("OnEnhancementButtonDown", starters);
			Assert.Equal("EnhancementMonster", Application.loadedLevelName);
			var flare = Owned(1);
			TapCell(flare);
			TutorialTests.Run("call MonsterEnhancementController.OnChangeSacrifice", "wait 1");
			// The materials are picked by user monster id, so duplicates of one seed monster are
			// each tapped; ToList takes them before any tap.
			foreach (var material in TestServer.Host.State.UserMonstersOf(User()).Where(m => m.id != flare.id).ToList()) {
				TapCell(material);
			}
			// Only the server's gold is changed, after the choosing, so the client still shows its
			// cached amount.
			if (serverGold.HasValue) {
				User().gold = serverGold.Value;
			}
			// The texts are read while the confirmation is open, before OnOk closes it.
			var confirm = TutorialTests.Run("call MonsterEnhancementController.OnCommitMaterial", "wait 1", "call MonsterEnhancementController.OnEnhancementExec", "wait 1", "texts");
			TutorialTests.Run("call EnhancementConfirmController.OnOk", "wait 5");
			// The needGoldText line's last word, with thousands separators: "... 1,500" gives
			// 1500.
			return long.Parse(confirm.Split('\n').Single(l => l.Contains("confirmWindowPrefab(Clone)/needGoldText")).Split(' ').Last(), NumberStyles.AllowThousands);
		}

		[Fact]
		public void EnhancementFeedsTenMaterialsToTheBaseForGoldAndASkillLevel()
		{
			// a new user holding フレア and ten materials, スキルハート among them
			var gold = Enhance(null, new List<long> { 1, 2, 3, 4, 5, 10, 10, 10, 10, 11, 12 });
			var flare = Owned(1);
			// Only the base is left, so every material was consumed.
			Assert.Equal(new[] { flare }, TestServer.Host.State.UserMonstersOf(User()));
			Assert.True(flare.level > 1);
			Assert.Equal(2, flare.skill1Level);
			// The gold asked is taken from the 10,000 a new user starts with.
			Assert.Equal(10000 - gold, User().gold);
			Assert.Equal(User().gold, Selririx.Moefan.Managers.UserDataManager.Instance.CurrentUser.gold);
			Assert.Empty(Exceptions);
		}

		[Fact]
		public void EvolutionTakesTheRecipesMaterialAndGoldAndShowsItsDirector()
		{
			// Signed up directly, so the level can be raised before the client loads the box.
			TutorialTests.SignUp("Clear");
			// フレア at its top level (recipe 1: フレア + 強化の精 + 1000 gold → monster 5); the next start logs in and loads the box
			var flare = Owned(1);
			var levels = TestServer.Host.State.Seed.ParameterOf(flare.monster).levels;
			flare.level = levels.Last().level;
			flare.exp = levels.Last().exp;
			// The engine is reset without deleting the saved account, so the next start logs in
			// and reads the raised level; OpenFromHome then finds Home and signs nobody up.
			EngineHost.Reset();
			Start();
			TutorialTests.Run("scene Title", "wait 4", "call TitleController.OnMouseDown", "wait 30");
			OpenFromHome("OnEvolutionButtonDown");
			Assert.Equal("EvolutionMonster", Application.loadedLevelName);

			TapCell(flare);
			TutorialTests.Run("call MonsterEvolutionConfirmController.OnEvolutionExec", "wait 1", "press Evolution", "wait 3");
			Assert.Equal("EvolutionDirector", Application.loadedLevelName);
			Assert.Null(Owned(1));
			Assert.Null(Owned(10));
			Assert.NotNull(Owned(5));
			// 10,000 less the recipe's 1000.
			Assert.Equal(9000, User().gold);
			// the director's end: a tap on the new monster's status
			TutorialTests.Run("wait 10", "press nextStepButtons0", "wait 5");
			Assert.Equal("EvolutionMonster", Application.loadedLevelName);
			Assert.Empty(Exceptions);
		}

		[Fact]
		public void TheAlbumShowsTheCollectedMonstersAndTheirDetail()
		{
			OpenFromHome("OnAlbumButtonDown");
			var state = TestServer.Host.State;
			var cells = UnityEngine.Object.FindObjectsOfType<AlbumMonsterCellController>();
			// One cell for each monster that is not an Enemy, collected or not.
			Assert.Equal(state.Seed.Monsters.Values.Count(m => m.category != "Enemy"), cells.Length);
			// the four monsters a new user owns are marked collected and counted
			Assert.Equal(new long[] { 1, 2, 3, 10 }, cells.Where(c => c.IsOwned).Select(c => c.WrappedUserMonster.Monster.id).OrderBy(id => id));
			Assert.Contains("gotCount: 4", TutorialTests.Run("texts"));

			// a cell's detail, closed again
			cells.First(c => c.WrappedUserMonster.Monster.id == 2).OnCellTap();
			TutorialTests.Run("wait 1");
			Assert.True(TutorialTests.Shown<UserMonsterDetailWindowController>());
			TutorialTests.Run("call UserMonsterDetailWindowController.OnCloseButton", "wait 1", "call AlbumMonsterController.OnCloseButton", "wait 1");
			Assert.False(TutorialTests.Shown<AlbumMonsterController>());
		}

		[Fact]
		public void EnhancementWithTheGoldSpentElsewhereShowsTheShortageAndKeepsTheMonsters()
		{
			// the screen still shows 10,000 gold; the server has less than the cost
			Enhance(10);
			Assert.Contains("所持金が足りません。", TutorialTests.Run("texts"));
			Assert.NotNull(Owned(10));
			Assert.Equal(1, Owned(1).level);
			// Neither the gold nor the monsters change on a refused enhancement.
			Assert.Equal(10, User().gold);
		}
	}
}
