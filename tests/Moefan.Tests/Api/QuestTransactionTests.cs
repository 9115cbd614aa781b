/*
 * Drives the quest transaction flow against the test server. StartQuest sends a start request and
 * blocks on AccountTests.Wait until the handler stores the returned transaction. Uncommitted asks
 * QuestTransactionService for an open transaction in the same blocking way. The test signs up and
 * checks that nothing is open. It starts quest 101 with the user's first monster, finishes it with
 * one value per wave, then starts the quest again and abandons it. After the finish and after the
 * abandon, the service must report nothing open, and the DAOs given to the service must hold what
 * the finish stored.
 */
using System.Collections.Generic;
using System.Linq;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Xunit;

namespace Moefan.Tests
{
	public class QuestTransactionTests
	{
		/// <summary>
		/// Returns null if the handler has not run by the time Wait returns. The request gets 0, a
		/// one-monster list and a None&lt;long&gt; for its other arguments, as they stand.
		/// </summary>
		internal static QuestTransaction StartQuest(long questId, long userMonsterId)
		{
			QuestTransaction transaction = null;
			var request = new QuestTransactionStartApiRequest(questId, 0, new List<long> { userMonsterId }, new None<long>());
			request.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<QuestTransaction>>(res => transaction = res.GetApiResponse().Data.entry);
			request.Send();
			AccountTests.Wait();
			return transaction;
		}

		// as TitleController asks: an open quest to resume, or none
		static QuestTransaction Uncommitted(QuestTransactionService service)
		{
			QuestTransaction found = null;
			var none = false;
			// One of the two callbacks must have run, or the assertion fails. So a null return
			// means the service reported none, not that it never answered.
			service.CheckUncommitTransaction(t => found = t, () => none = true);
			AccountTests.Wait();
			Assert.True(found != null || none);
			return found;
		}

		[Fact]
		public void AnOpenQuestIsFoundAtTheTitleAndIsGoneOnceFinishedOrAbandoned()
		{
			var account = AccountTests.SignUp(AccountTests.NewGame(), "Ivy");
			var me = AccountTests.Server.FindUserByUsername(account.username);
			var monsterId = AccountTests.Server.UserMonstersOf(me).First().id;
			var questDao = new QuestDao();
			var userMonsterDao = new UserMonsterDao();
			var service = new QuestTransactionService(new QuestTransactionDao(), new QuestStartRequestDao(), questDao, new AreaDao(), userMonsterDao,
				new UserAreaKeyDao(), new ConfigurationDao(), new PresentReceiveService(new UserPresentDao(), userMonsterDao));
			Assert.Null(Uncommitted(service));

			var started = StartQuest(101, monsterId);
			Assert.Equal(started.id, Uncommitted(service).id);
			QuestFinishResult result = null;
			// One value of 100 for each wave of the started quest, so the list length always
			// equals the wave count.
			var waves = started.quest.waves.Select(w => 100L).ToList();
			service.Finish(started, waves, new BattleStateReport(0, 0, 100, 0), r => result = r);
			AccountTests.Wait();
			Assert.Equal(101, result.beforeQuest.id);
			Assert.True(questDao.FindById(result.afterQuest.id).IsDefined());
			Assert.True(userMonsterDao.FindById(monsterId).IsDefined());
			Assert.Null(Uncommitted(service));

			var abandoned = false;
			// A fresh transaction is started, so the abandon path runs on its own open quest and
			// not on the one already finished.
			service.Abandon(StartQuest(101, monsterId), () => abandoned = true);
			AccountTests.Wait();
			Assert.True(abandoned);
			Assert.Null(Uncommitted(service));
		}
	}
}
