/*
 * Checks that one DatabaseDownloadService.ProcessDownload call fills every DAO it was built with.
 * The test signs up a user and adds, on the server, a friend petition sent to that user. It builds
 * the DAOs and the services that wrap some of them, then hands all of them to the sync. Each DAO
 * is kept in a local, so after the wait each one can be checked. Configuration and album info are
 * checked by Load, the lists by SelectAll, the user's monsters by their count against the server,
 * and the received petition by its sender's nickname.
 */
using System;
using System.Linq;
using GameServer;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
	public class SyncTests
	{
		[Fact]
		public void DataSyncFillsEveryDaoItFeeds()
		{
			var service = AccountTests.NewGame();
			var account = AccountTests.SignUp(service, "Erin");
			var state = AccountTests.Server;
			var me = state.FindUserByUsername(account.username);
			var friend = state.CreateUser("Frank");
			// A pending petition from Frank to the new user, so the received-petition DAO must
			// hold exactly one entry after the sync.
			state.Petitions.Add(new Relation { id = state.NextId(), fromUserId = friend.id, toUserId = me.id, petitionedTime = State.Format(DateTime.Now) });

			var configurationDao = new ConfigurationDao();
			var questDao = new QuestDao();
			var areaDao = new AreaDao();
			var albumInfoDao = new AlbumInfoDao();
			var albumMonsterDao = new AlbumMonsterDao();
			var monsterRecipeDao = new MonsterRecipeDao();
			var monsterParameterDao = new MonsterParameterDao();
			var userMonsterDao = new UserMonsterDao();
			var bannerDao = new BannerDao();
			var userFriendReceivedPetitionDao = new UserFriendReceivedPetitionDao();
			// The same userMonsterDao instance goes to the present service and to the sync, and
			// the monster count is later read from that instance.
			var presentReceiveService = new PresentReceiveService(new UserPresentDao(), userMonsterDao);
			var questService = new QuestService(areaDao, questDao, new ClearedQuestDao(), new PlayedQuestDao(), new UserAreaKeyDao(), new UserUnlockAreaDao(), new AreaCategoryMessageDao());
			var friendService = new FriendService(new UserFriendDao(), new UserRecommendFriendDao(), new UserFriendSentPetitionDao(), userFriendReceivedPetitionDao);
			var sync = new DatabaseDownloadService(monsterParameterDao, monsterRecipeDao, userMonsterDao, albumInfoDao, albumMonsterDao,
				presentReceiveService, questService, friendService, new BannerDownloadService(bannerDao), configurationDao);

			var done = false;
			sync.ProcessDownload(() => done = true);
			AccountTests.Wait();

			Assert.True(done);
			Assert.True(configurationDao.Load().IsDefined());
			Assert.NotEmpty(areaDao.SelectAll());
			Assert.NotEmpty(questDao.SelectAll());
			Assert.True(albumInfoDao.Load().IsDefined());
			Assert.NotEmpty(albumMonsterDao.SelectAll());
			Assert.NotEmpty(monsterRecipeDao.SelectAll());
			Assert.NotEmpty(monsterParameterDao.SelectAll());
			// Client and server monster counts must match, so a partial or duplicated monster sync
			// fails here.
			Assert.Equal(state.UserMonstersOf(me).Count(), userMonsterDao.SelectAll().Count);
			// The current user is read from the UserDataManager singleton rather than from a DAO,
			// so the sync must set it as well.
			Assert.Equal("Erin", ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.nickname);
			Assert.NotEmpty(bannerDao.SelectAll());
			Assert.Equal("Frank", Assert.Single(userFriendReceivedPetitionDao.SelectAll()).user.nickname);
		}
	}
}
