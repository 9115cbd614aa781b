// Part of the stand-in for the game's server: the user's monster box (list, leader/protection, sell, enhance, evolve, stock extend).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class MonsterEndpoints
	{
		public const int ExtendStockStone = 5;
		public const int ExtendStockCount = 5;
		public const int StockLimit = 100;

		public static void Map(ServerHost h)
		{
			h.Get("users/@me/monsters", r => Req.Ok(r.State.UserMonstersOf(r.User)));

			h.Put("users/@me/monsters/{userMonsterId}", r =>
			{
				var um = Owned(r, r.Route("userMonsterId"));
				if (r.Bool("leader")) r.User.leaderUserMonsterId = um.id;
				um.protection = r.Bool("protection");
				return Req.Created(r.User);
			});

			h.Post("users/@me/monsters/sell", r =>
			{
				var u = r.User;
				var sold = r.List("monsters").Distinct().Select(id => Owned(r, id)).ToList();
				if (sold.Count == 0 || sold.Any(m => m.protection || m.id == u.leaderUserMonsterId)) return Req.Error("invalid_request");
				long gotGold = 0;
				foreach (var m in sold)
				{
					gotGold += r.State.Seed.ParameterOf(m.monster).baseGold + m.level * 50;
					r.State.UserMonsters.Remove(m.id);
				}
				u.gold += gotGold;
				return Req.Created(new { gotGold = gotGold, user = u });
			});

			h.Post("users/@me/monsters/{userMonsterId}/enhance", r => r.Once(() =>
			{
				var s = r.State;
				var u = r.User;
				var baseMonster = Owned(r, r.Route("userMonsterId"));
				var materials = r.List("monsters").Distinct().Select(id => Owned(r, id)).ToList();
				if (materials.Count == 0 || materials.Any(m => m.id == baseMonster.id || m.protection || m.id == u.leaderUserMonsterId))
					return Req.Error("invalid_request");
				var gold = r.Long("gold");
				if (gold < 0 || u.gold < gold) return Req.Error("shortage_gold");
				var before = State.Clone(baseMonster);
				var isFever = s.Random.Next(10) == 0;
				var gotExp = isFever ? r.Long("exp") * 3 / 2 : r.Long("exp");
				var param = s.Seed.ParameterOf(baseMonster.monster);
				baseMonster.exp = Math.Min(baseMonster.exp + gotExp, param.levels.Last().exp);
				baseMonster.level = param.levels.Last(l => l.exp <= baseMonster.exp).level;
				foreach (var m in materials)
				{
					switch (m.monster.category)
					{
						case "HpPlus": baseMonster.lifePointPlus = Math.Min(99, baseMonster.lifePointPlus + 1); break;
						case "AttackPlus": baseMonster.attackPowerPlus = Math.Min(99, baseMonster.attackPowerPlus + 1); break;
						case "CurePlus": baseMonster.curePowerPlus = Math.Min(99, baseMonster.curePowerPlus + 1); break;
						case "SpeedPlus": baseMonster.speedPlus = Math.Min(99, baseMonster.speedPlus + 1); break;
						case "SkillHeart": SkillUp(baseMonster, false); break;
						case "AllSkillHeart": SkillUp(baseMonster, true); break;
					}
					s.UserMonsters.Remove(m.id);
				}
				u.gold -= gold;
				return Req.Created(new { gotExp = gotExp, isFever = isFever, user = u, before = before, after = baseMonster });
			}));

			h.Post("users/@me/monsters/{fromUserMonsterId}/evolve", r => r.Once(() =>
			{
				var s = r.State;
				var u = r.User;
				var from = Owned(r, r.Route("fromUserMonsterId"));
				var recipe = s.Seed.Recipes.FirstOrDefault(x => x.fromMonsterId == from.monster.id && x.toMonster.id == r.Long("toMonsterId"));
				if (recipe == null) return Req.Error("not_found");
				var materials = new List<UserMonster>();
				for (int i = 1; i <= 5; i++)
					if (r.Str("userMonster" + i + "Id") != null) materials.Add(Owned(r, r.Long("userMonster" + i + "Id")));
				var needed = new[] { recipe.materialMonster1, recipe.materialMonster2, recipe.materialMonster3, recipe.materialMonster4, recipe.materialMonster5 }
					.Where(m => m != null).Select(m => m.id).OrderBy(id => id);
				if (!needed.SequenceEqual(materials.Select(m => m.monster.id).OrderBy(id => id)) || materials.Distinct().Count() != materials.Count
					|| materials.Any(m => m.id == from.id || m.protection || m.id == u.leaderUserMonsterId))
					return Req.Error("invalid_request");
				if (u.gold < recipe.gold) return Req.Error("shortage_gold");
				var isFirst = !u.ownedMonsterIds.Contains(recipe.toMonster.id);
				var after = s.AddUserMonster(u, recipe.toMonster.id, 1);
				after.lifePointPlus = from.lifePointPlus; after.attackPowerPlus = from.attackPowerPlus;
				after.curePowerPlus = from.curePowerPlus; after.speedPlus = from.speedPlus;
				after.loveExp = from.loveExp; after.currentLoveLevel = from.currentLoveLevel; after.nextLoveLevel = from.nextLoveLevel;
				after.protection = from.protection;
				if (u.leaderUserMonsterId == from.id) u.leaderUserMonsterId = after.id;
				s.UserMonsters.Remove(from.id);
				foreach (var m in materials) s.UserMonsters.Remove(m.id);
				u.gold -= recipe.gold;
				return Req.Created(new { user = u, before = from, after = after, isFirst = isFirst });
			}));

			h.Post("users/max_monster_stock/extend", r =>
			{
				var u = r.User;
				if (u.maxMonsterStockCount + ExtendStockCount > StockLimit) return Req.Error("stock_limit");
				var before = State.Clone(u);
				if (!r.State.SpendStone(u, ExtendStockStone)) return Req.Error("shortage_stone");
				u.maxMonsterStockCount += ExtendStockCount;
				return Req.Created(new { reduceStone = ExtendStockStone, beforeUser = before, afterUser = u });
			});

			h.Post("debug/monsters/create", r =>
			{
				foreach (var m in r.State.Seed.Monsters.Values.Where(x => x.category != "Enemy")) r.State.AddUserMonster(r.User, m.id, 1);
				return Req.Json(new { }, 200);
			});
		}

		/// <summary>The user's own monster with that id (else the request is invalid).</summary>
		public static UserMonster Owned(Req r, long id)
		{
			UserMonster um;
			if (!r.State.UserMonsters.TryGetValue(id, out um) || um.userId != r.User.id) throw new ArgumentException("userMonsterId");
			return um;
		}

		static void SkillUp(UserMonster um, bool all)
		{
			var skills = new[] { um.monster.skill1, um.monster.skill2, um.monster.skill3 };
			var levels = new[] { um.skill1Level, um.skill2Level, um.skill3Level };
			for (int i = 0; i < 3; i++)
			{
				if (skills[i] == null || levels[i] >= skills[i].levels.Count) continue;
				levels[i]++;
				if (!all) break;
			}
			um.skill1Level = levels[0]; um.skill2Level = levels[1]; um.skill3Level = levels[2];
		}
	}
}
