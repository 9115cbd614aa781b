using System;
using System.IO;
using System.Linq;
using Moefan.Player;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Moefan.Tests
{
	/// <summary>The monster box jobs from Home, as a user whose tutorial is finished plays them from the Player.</summary>
	public class MonsterBoxTests : IDisposable
	{
		public MonsterBoxTests()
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
			TestServer.Host.State.NewUserTutorialStatus = "Story1";
			EngineHost.Reset();
		}

		static GameServer.User User()
		{
			return TestServer.Host.State.Users.Values.Last();
		}

		/// <summary>The user's monster on the server of that seed monster id.</summary>
		static GameServer.UserMonster Owned(long monsterId)
		{
			return TestServer.Host.State.UserMonstersOf(User()).FirstOrDefault(m => m.monster.id == monsterId);
		}

		/// <summary>A tap on the shown cell of that user monster.</summary>
		static void TapCell(GameServer.UserMonster monster)
		{
			var cell = UnityEngine.Object.FindObjectsOfType<UserMonsterCellController>().Last(c => c.WrappedUserMonster != null && c.WrappedUserMonster.UserMonster.id == monster.id);
			cell.GetComponent<Button>().onClick.Invoke();
			TutorialTests.Run("wait 1");
		}

		/// <summary>A finished user at Home opens the monster menu and one of its screens.</summary>
		static void OpenFromHome(string button)
		{
			TutorialTests.SignUp("Clear");
			Assert.Equal("Home", Application.loadedLevelName);
			TutorialTests.Run("call GlobalMenuController.OnMonsterButtonDown", "wait 1", "call SubCommandController." + button, "wait 8");
		}

		[Fact]
		public void TheBoxProtectsChoosesTheLeaderAndSellsForGold()
		{
			OpenFromHome("OnMonsterListButtonDown");
			Assert.Equal("MonsterList", Application.loadedLevelName);
			var aqua = Owned(2);
			var sylph = Owned(3);
			var spirit = Owned(10);

			// アクア's detail: protected
			TapCell(aqua);
			TutorialTests.Run("call UserMonsterDetailWindowController.OnChangeProtection", "wait 2", "call UserMonsterDetailWindowController.OnCloseButton", "wait 2");
			Assert.True(aqua.protection);

			// シルフ as the leader
			TutorialTests.Run("call MonsterCatalogController.OnChangeSelectLeaderMonsterMode", "wait 1");
			TapCell(sylph);
			TutorialTests.Run("call MonsterCatalogSelectLeaderController.OnSettingExec", "wait 2", "press OK", "wait 2");
			Assert.Equal(sylph.id, User().leaderUserMonsterId);

			// the protected アクア can't be chosen; 強化の精 is sold for gold
			TutorialTests.Run("call MonsterCatalogController.OnChangeSellMode", "wait 1");
			TapCell(aqua);
			TapCell(spirit);
			TutorialTests.Run("call MonsterCatalogSellController.OnSellExec", "wait 2", "call MonsterSellConfirmOverlayWindowController.OnOk", "wait 3");
			Assert.Null(Owned(10));
			Assert.NotNull(Owned(2));
			Assert.True(User().gold > 10000);
			Assert.Equal(User().gold, Selririx.Moefan.Managers.UserDataManager.Instance.CurrentUser.gold);
		}
	}
}
