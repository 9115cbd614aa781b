// Part of the stand-in for the game's server: quest transactions, quest point recovery, helpers and dates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class QuestEndpoints
	{
		public const int ContinueStone = 5;
		public const int RecoverQuestPointStone = 5;

		public static void Map(ServerHost h)
		{
			h.Get("users/@me/quests/transaction", r =>
			{
				var tx = Open(r, null);
				if (tx == null) return Req.Error("not_found");
				tx.user = r.User;
				return Req.Ok(tx);
			});

			h.Post("users/@me/quests/transaction/start", r =>
			{
				var s = r.State;
				var u = r.User;
				var quest = s.OpenedQuests(u).FirstOrDefault(q => q.id == r.Long("questId"));
				if (quest == null) return Req.Error("not_found");
				var area = s.Seed.Areas.First(a => a.id == quest.areaId);
				DateTime until;
				if (area.areaKey != null && (!u.unlockedAreas.TryGetValue(area.id, out until) || until <= DateTime.Now)) return Req.Error("not_found");
				var party = r.List("monsters").Select(id => MonsterEndpoints.Owned(r, id)).ToList();
				var capacity = area.capacities.Where(c => c.level == quest.level).Select(c => c.capacity).FirstOrDefault();
				if (party.Count == 0 || party.Count > capacity || party.Distinct().Count() != party.Count) return Req.Error("invalid_request");
				UserMonster helper = null;
				if (r.Str("friendMonster") != null && (!s.UserMonsters.TryGetValue(r.Long("friendMonster"), out helper) || helper.userId == u.id))
					return Req.Error("invalid_request");
				if (u.questPoint < quest.questPoint) return Req.Error("shortage_quest_point");
				foreach (var old in s.Transactions.Values.Where(t => t.userId == u.id).ToList()) s.Transactions.Remove(old.id);
				s.SpendQuestPoint(u, quest.questPoint);
				// the battle team is the transaction's monsters: the party, then the helper's monster
				if (helper != null) party.Add(helper);
				var tx = new QuestTransaction { id = s.NextId(), expiryTime = State.Format(DateTime.Now.AddDays(1)), user = u, monsters = party,
					quest = quest, area = area, userId = u.id, helperUserId = helper != null ? helper.userId : 0 };
				s.Transactions[tx.id] = tx;
				// the tutorial's quests (the client renews its user from this answer): the first leads to Battle2, the next to Battle3
				if (u.tutorialStatus != "Clear") u.tutorialStatus = Array.IndexOf(TutorialSteps, u.tutorialStatus) < Array.IndexOf(TutorialSteps, "Battle2") ? "Battle2" : "Battle3";
				return Req.Created(tx);
			});

			h.Post("users/@me/quests/transaction/continue", r =>
			{
				var tx = Open(r, r.Long("transactionId"));
				if (tx == null) return Req.Error("not_found");
				if (!r.State.SpendStone(r.User, ContinueStone)) return Req.Error("shortage_stone");
				tx.user = r.User;
				return Req.Created(tx);
			});

			h.Post("users/@me/quests/transaction/abandon", r =>
			{
				var tx = Open(r, r.Long("transactionId"));
				if (tx == null) return Req.Error("not_found");
				r.State.Transactions.Remove(tx.id);
				return Req.Json(new { }, 201);
			});

			h.Post("users/@me/quests/transaction/finish", r => Finish(r));

			h.Post("users/quest_point/recover", r =>
			{
				var u = r.User;
				if (u.questPoint >= u.currentLevel.maxQuestPoint) return Req.Error("already_recovered");
				var before = State.Clone(u);
				if (!r.State.SpendStone(u, RecoverQuestPointStone)) return Req.Error("shortage_stone");
				u.questPoint = u.currentLevel.maxQuestPoint;
				r.State.Tick(u);
				return Req.Created(new { reduceStone = RecoverQuestPointStone, beforeUser = before, afterUser = u });
			});

			h.Get("users/@me/quest_helpers", r =>
			{
				var s = r.State;
				var others = s.Users.Values.Where(x => x.id != r.User.id && s.UserMonsters.ContainsKey(x.leaderUserMonsterId))
					.OrderByDescending(x => s.IsFriend(x.id, r.User.id)).ThenByDescending(x => x.lastAccessed).Take(10);
				return Req.Ok(others.Select(x => new { isFriend = s.IsFriend(x.id, r.User.id), user = s.SimpleUserOf(x) }).ToList());
			});

			h.Post("users/@me/date/transaction/finish", r => r.Once(() => DateFinish(r)));
		}

		static QuestTransaction Open(Req r, long? id)
		{
			var now = State.Format(DateTime.Now);
			return r.State.Transactions.Values.FirstOrDefault(t => t.userId == r.User.id && (id == null || t.id == id.Value) && string.CompareOrdinal(t.expiryTime, now) > 0);
		}

		// the tutorial's steps in their order (User.TutorialStatus)
		static readonly string[] TutorialSteps = { "Story1", "Battle1", "Date1", "Home1", "Quest1", "Battle2", "BattleResult1", "Quest2",
			"TeamOrganization1", "Battle3", "Home2", "Gacha1", "Gacha1Result", "MonsterList1", "MonsterList2", "Clear" };

		static IResult Finish(Req r)
		{
			var s = r.State;
			var u = r.User;
			var tx = Open(r, r.Long("transactionId"));
			if (tx == null) return Req.Error("not_found");
			var waves = r.List("waves");
			if (waves.Count == 0) return Req.Error("invalid_request");
			for (int i = 0; i < waves.Count; i++)
			{
				var sig = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("" + waves[i] + tx.id))).ToLowerInvariant();
				if (r.Str("sigs[" + i + "]") != sig) return Req.Error("invalid_request");
			}
			var quest = tx.quest;
			var openedBefore = s.OpenedQuests(u).Select(q => q.id).ToList();
			var beforeUser = State.Clone(u);
			var party = tx.monsters.Where(m => m.userId == u.id && s.UserMonsters.ContainsKey(m.id)).ToList();
			var beforeMonsters = State.Clone(party);
			var oldLevel = u.currentLevel.level;

			u.exp += quest.userExp;
			u.gold += quest.gold;
			u.datePoint = Math.Min(State.DatePointMax, u.datePoint + 1);
			s.Tick(u);
			if (u.currentLevel.level > oldLevel)
			{
				u.questPoint = Math.Max(u.questPoint, u.currentLevel.maxQuestPoint);
				s.Tick(u);
			}
			foreach (var m in party)
			{
				var param = s.Seed.ParameterOf(m.monster);
				m.exp = Math.Min(m.exp + quest.monsterExp, param.levels.Last().exp);
				m.level = param.levels.Last(l => l.exp <= m.exp).level;
			}
			var treasures = new List<object>();
			foreach (var wave in quest.waves)
				if (wave.appearMonster1 != null && wave.appearMonster1.drop != null)
					treasures.Add(s.GiveMonster(u, wave.appearMonster1.drop.monster.monster.id, wave.appearMonster1.drop.monster.level));
			// every mission is completed by a win
			var missionMonsters = new List<object>();
			foreach (var mission in quest.missions.Where(m => !m.isCompleted))
			{
				u.completedMissionIds.Add(mission.id);
				if (mission.reward.itemKind == "Monster") missionMonsters.Add(s.GiveMonster(u, mission.reward.itemId, 1));
				else s.GrantItem(u, mission.reward.itemKind, mission.reward.itemId, mission.reward.itemCount, 0);
			}
			Area openedArea = null;
			if (quest.keyAreaId != 0 && !u.clearedQuestIds.Contains(quest.id))
			{
				openedArea = s.Seed.Areas.First(a => a.id == quest.keyAreaId);
				s.GrantItem(u, "AreaKey", openedArea.areaKey.id, 1, 0);
			}
			u.clearedQuestIds.Add(quest.id);
			var opened = s.OpenedQuests(u).Where(q => !openedBefore.Contains(q.id)).ToList();
			object helper = null;
			if (tx.helperUserId != 0 && s.Users.ContainsKey(tx.helperUserId))
			{
				var isFriend = s.IsFriend(u.id, tx.helperUserId);
				u.gachaPoint += isFriend ? 10 : 5;
				s.Users[tx.helperUserId].gachaPoint += isFriend ? 10 : 5;
				helper = new { isFriend = isFriend, user = s.SimpleUserOf(s.Users[tx.helperUserId]) };
			}
			s.Transactions.Remove(tx.id);
			if (u.tutorialStatus == "Battle2") u.tutorialStatus = "BattleResult1";
			if (u.tutorialStatus == "Battle3") u.tutorialStatus = "Home2";
			return Req.Created(new
			{
				gotUserExp = quest.userExp, gotMonsterExp = quest.monsterExp, gotGold = quest.gold, gotDatePoint = 1, gotGachaTicket = (object)null,
				beforeUser = beforeUser, afterUser = u, beforeUserMonsters = beforeMonsters, afterUserMonsters = party,
				treasureUserMonsters = treasures, helperUser = helper, openedArea = openedArea, openedQuests = opened,
				beforeQuest = quest, afterQuest = quest.For(u), missionUserMonsters = missionMonsters,
				afterUserAreaKeys = s.AreaKeysOf(u)
			});
		}

		static IResult DateFinish(Req r)
		{
			var s = r.State;
			var u = r.User;
			var um = MonsterEndpoints.Owned(r, r.Long("userMonsterId"));
			if (u.datePoint < 1) return Req.Error("shortage_date_point");
			var beforeUser = State.Clone(u);
			var before = State.Clone(um);
			var great = s.Random.Next(3) == 0;
			long loveExp = great ? 150 : 100, monsterExp = 50, gold = 100;
			s.SpendDatePoint(u, 1);
			u.gold += gold;
			var param = s.Seed.ParameterOf(um.monster);
			um.exp = Math.Min(um.exp + monsterExp, param.levels.Last().exp);
			um.level = param.levels.Last(l => l.exp <= um.exp).level;
			var oldLove = um.currentLoveLevel.level;
			um.loveExp = Math.Min(um.loveExp + loveExp, s.Seed.LoveLevels.Last().exp);
			um.currentLoveLevel = s.Seed.LoveLevelOf(um.loveExp);
			um.nextLoveLevel = s.Seed.LoveLevels.FirstOrDefault(l => l.level == um.currentLoveLevel.level + 1);
			var bonuses = new List<object>();
			for (int level = oldLove + 1; level <= um.currentLoveLevel.level; level++)
			{
				// love levels 2, 3 and 4 open skill2, skill3 and the leader skill ("Skill4Open"); otherwise stones
				var opened = level == 2 ? um.monster.skill2 : level == 3 ? um.monster.skill3 : level == 4 ? um.monster.leaderSkill : null;
				if (opened != null) bonuses.Add(new { kind = "Skill" + level + "Open", value = opened.name, userMonster = (object)null });
				else { s.GrantItem(u, "Stone", 0, 5, 0); bonuses.Add(new { kind = "Stone", value = "5", userMonster = (object)null }); }
			}
			var area = s.Seed.Areas[0];
			return Req.Created(new
			{
				result = great ? "Great" : "Good", gotMonsterLoveExp = loveExp, gotMonsterExp = monsterExp, gotGold = gold, gotBonuses = bonuses,
				playScenarioLevel = um.currentLoveLevel.level > oldLove ? um.currentLoveLevel.level : 0, beforeUser = beforeUser, afterUser = u, beforeUserMonster = before, afterUserMonster = um,
				treasureUserMonsters = new object[0], treasureQuestPoint = 0,
				dateSpot = new { id = area.id, name = area.name, level = um.currentLoveLevel.level, area = area }
			});
		}
	}
}
