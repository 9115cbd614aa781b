// Part of the stand-in for the game's server: the small seed of master data (monsters, skills, areas, quests, gacha, help...).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public class Seed
	{
		public const string OpenTime = "2015-01-01 00:00:00";
		public const string CloseTime = "2099-12-31 23:59:59";

		public Dictionary<long, Monster> Monsters = new Dictionary<long, Monster>();
		public List<MonsterParameter> Parameters = new List<MonsterParameter>();
		public List<MonsterRecipe> Recipes = new List<MonsterRecipe>();
		public List<Area> Areas = new List<Area>();
		public List<Quest> Quests = new List<Quest>();
		public List<Gacha> Gachas = new List<Gacha>();
		public List<Banner> Banners = new List<Banner>();
		public List<Help> Helps = new List<Help>();
		public List<SerialCodeCampaign> Campaigns = new List<SerialCodeCampaign>();
		public List<PaymentItem> PaymentItems = new List<PaymentItem>();
		public List<UserLevel> UserLevels = new List<UserLevel>();
		public List<MonsterLoveLevel> LoveLevels = new List<MonsterLoveLevel>();
		public List<long> StarterMonsterIds = new List<long> { 1, 2, 3, 10 };

		public Seed()
		{
			for (int l = 1; l <= 30; l++)
				UserLevels.Add(new UserLevel { level = l, exp = 50L * (l - 1) * l, maxQuestPoint = 20 + (l - 1) * 2, maxFriendCount = 20 + l });
			for (int l = 1; l <= 5; l++)
				LoveLevels.Add(new MonsterLoveLevel { level = l, exp = 100L * (l - 1) * l });

			var fire = NewSkill(1, "紅蓮の一撃", "敵単体に炎属性の攻撃", "Attack", "Other", "Fire", 150, 0, true);
			var heal = NewSkill(2, "癒しの光", "味方全体の体力を回復", "Heal", "SelfTeam", "All", 100, 0, false);
			var water = NewSkill(3, "水流の刃", "敵全体に水属性の攻撃", "Attack", "OtherTeam", "Water", 80, 0, true);
			var leader = NewSkill(4, "攻勢の号令", "味方全体の攻撃力を上げる", "AttackUp", "SelfTeam", "All", 10, 0, false);
			var wind = NewSkill(5, "疾風", "味方全体の素早さを上げる", "SpeedUp", "SelfTeam", "All", 20, 3, false);

			AddMonster(1, "フレア", "Normal", "Fire", 3, "精霊", fire, null, null, leader, 1200, 300, 100, 90);
			AddMonster(2, "アクア", "Normal", "Water", 3, "精霊", water, heal, null, null, 1300, 260, 150, 80);
			AddMonster(3, "シルフ", "Normal", "Air", 2, "妖精", wind, null, null, null, 900, 220, 90, 120);
			AddMonster(4, "ノーム", "Normal", "Earth", 2, "妖精", heal, null, null, null, 1500, 200, 120, 60);
			AddMonster(5, "フレアリア", "Normal", "Fire", 4, "精霊", fire, wind, null, leader, 1800, 420, 140, 100);
			AddMonster(10, "強化の精", "Enhancement", "Fire", 1, "精", null, null, null, null, 100, 10, 10, 10);
			AddMonster(11, "生命の実", "HpPlus", "Earth", 1, "実", null, null, null, null, 100, 10, 10, 10);
			AddMonster(12, "スキルハート", "SkillHeart", "Water", 1, "心", null, null, null, null, 100, 10, 10, 10);
			AddMonster(20, "スライム", "Enemy", "Water", 1, "魔物", null, null, null, null, 400, 80, 0, 40);
			AddMonster(21, "ゴブリン", "Enemy", "Earth", 2, "魔物", null, null, null, null, 700, 120, 0, 60);
			AddMonster(22, "ドラゴン", "Enemy", "Fire", 4, "竜", fire, null, null, null, 3000, 260, 0, 70);
			Monsters[5].baseMonsterId = 0;

			foreach (var m in Monsters.Values)
			{
				if (Parameters.Any(p => p.rarity == m.rarity && p.category == m.category && p.subCategory == m.subCategory)) continue;
				var maxLevel = 10 + m.rarity * 10;
				var levels = new List<MonsterLevel>();
				for (int l = 1; l <= maxLevel; l++) levels.Add(new MonsterLevel { level = l, exp = 20L * (l - 1) * (l - 1) * m.rarity });
				Parameters.Add(new MonsterParameter { rarity = m.rarity, category = m.category, subCategory = m.subCategory,
					baseGrownExp = 100 * m.rarity, enhancementGold = 100 * m.rarity, baseGold = 100 * m.rarity, levels = levels });
			}

			Recipes.Add(new MonsterRecipe { id = 1, fromMonsterId = 1, toMonster = Monsters[5], materialMonster1 = Material(10), gold = 1000 });

			var capacities = new List<AreaTeamCapacity> { new AreaTeamCapacity { level = 1, capacity = 3 }, new AreaTeamCapacity { level = 2, capacity = 4 }, new AreaTeamCapacity { level = 3, capacity = 5 } };
			Areas.Add(new Area { id = 1, name = "はじまりの森", description = "精霊たちの住む森", timeline = "area_1", voiceId = "area_1", category = "Normal",
				displayOrder = 1, backgroundImageId = 1, openTime = OpenTime, closeTime = CloseTime, capacities = capacities });
			Areas.Add(new Area { id = 2, name = "竜の洞窟", description = "竜の鍵で開く洞窟", timeline = "area_2", voiceId = "area_2", category = "Special",
				displayOrder = 2, backgroundImageId = 2, openTime = OpenTime, closeTime = CloseTime, capacities = capacities,
				areaKey = new AreaKey { id = 1, name = "竜の鍵", description = "竜の洞窟を開く鍵" }, unlockSeconds = 3600 });

			AddQuest(101, 1, 1, 1, "森の入口", 2, new[] { new long[] { 20 }, new long[] { 20, 20 } }, 30, 50, 100, 0);
			// a mission that a win completes; its reward, a monster, comes as the result's missionUserMonsters
			Quests[0].missions.Add(new QuestMission { id = 1, name = "森の入口をクリアする", reward = new QuestMissionReward { itemKind = "Monster", itemId = 11, itemCount = 1 } });
			AddQuest(102, 1, 1, 2, "森の小道", 3, new[] { new long[] { 20, 21 }, new long[] { 21, 21 } }, 40, 60, 150, 0);
			AddQuest(103, 1, 2, 1, "森の奥", 5, new[] { new long[] { 21, 21 }, new long[] { 20, 21, 20 }, new long[] { 22 } }, 60, 80, 300, 2);
			AddQuest(201, 2, 1, 1, "洞窟の入口", 5, new[] { new long[] { 21, 21, 21 }, new long[] { 22 } }, 80, 100, 400, 0);
			AddQuest(202, 2, 2, 1, "竜の巣", 8, new[] { new long[] { 21, 22 }, new long[] { 22, 22 } }, 120, 150, 800, 0);

			Gachas.Add(new Gacha { id = 1, name = "精霊召喚", description = "精霊たちを呼び出す",
				tradePatternType = new GachaTradePatternType { method = "Stone", name = "魔鉱石", cost = 5, firstCost = 1 },
				pool = new List<long> { 1, 2, 3, 4 } }); // elemental monsters only: the monster-get director shows no other element
			// drawn with the friend points a quest's helper brings (5 a quest)
			Gachas.Add(new Gacha { id = 2, name = "フレンド召喚", description = "フレンドポイントで精霊を呼び出す",
				tradePatternType = new GachaTradePatternType { method = "GachaPoint", name = "フレンドポイント", cost = 5, firstCost = 5 },
				pool = new List<long> { 1, 2, 3, 4 } });

			Banners.Add(new Banner { id = 1, name = "精霊召喚", priority = 1, category = "Gacha", messages = "", action = "Scene",
				actionValue = "{\"name\":\"Gacha\",\"id\":1,\"url\":\"\"}", openTime = OpenTime, closeTime = CloseTime, hash = "g1" });
			Banners.Add(new Banner { id = 2, name = "お知らせ", priority = 2, category = "Home",
				messages = "[{\"voiceId\":\"\",\"timeline\":\"\",\"body\":\"お知らせがあります\"}]", action = "WebView",
				actionValue = "{\"name\":\"Notice\",\"id\":0,\"url\":\"webview/notice\"}", openTime = OpenTime, closeTime = CloseTime, hash = "h2" });
			Banners.Add(new Banner { id = 3, name = "竜の洞窟", priority = 3, category = "Quest", messages = "", action = "Scene",
				actionValue = "{\"name\":\"QuestTop\",\"id\":2,\"url\":\"\"}", openTime = OpenTime, closeTime = CloseTime, hash = "q3" });

			// the sign-up's agreement window opens the tip titled "利用規約"
			Helps.Add(new Help { category = "利用規約", tips = new List<HelpTips> {
				new HelpTips { title = "利用規約", body = "本サービスを利用するには、この規約に同意してください。" } } });
			Helps.Add(new Help { category = "クエスト", tips = new List<HelpTips> {
				new HelpTips { title = "睦み点", body = "クエストには睦み点を使います。時間で回復します。" },
				new HelpTips { title = "エリアの鍵", body = "特別なエリアは鍵で開きます。" } } });
			Helps.Add(new Help { category = "魔鉱石", tips = new List<HelpTips> {
				new HelpTips { title = "魔鉱石の使い道", body = "魔鉱石はガチャやコンティニューに使えます。" } } });

			Campaigns.Add(new SerialCodeCampaign { id = 1, title = "スタートキャンペーン", openTime = OpenTime, closeTime = CloseTime,
				codes = new Dictionary<string, bool> { { "MOEFAN-START", false }, { "MOEFAN-EXTRA", false } }, itemKind = "Stone", itemId = 0, itemCount = 10 });

			PaymentItems.Add(new PaymentItem { productId = "stone_10", name = "魔鉱石10個", description = "魔鉱石10個", price = 120, coin = 10 });
			PaymentItems.Add(new PaymentItem { productId = "stone_60", name = "魔鉱石60個", description = "魔鉱石60個", price = 600, coin = 60 });
		}

		static Skill NewSkill(long id, string name, string description, string ability, string target, string element, int power, int duration, bool chain)
		{
			var levels = new List<SkillLevel>();
			for (int l = 1; l <= 5; l++)
				levels.Add(new SkillLevel { level = l, description = description, recast = 8 - l, power1 = (l - 1) * power / 10 });
			return new Skill { id = id, name = name, description = description, iconPattern = "" + id, isChainInitiation = chain, voiceId = "skill_" + id,
				groupId = id, levels = levels,
				skillParameter1 = new SkillParameter { id = id, ability = ability, target = target, element = element, effectPattern = "effect_" + id,
					power = power, duration = duration, actionCount = 1 } };
		}

		void AddMonster(long id, string name, string category, string element, int rarity, string race, Skill s1, Skill s2, Skill s3, Skill leader,
			long life, long attack, long cure, long speed)
		{
			Monsters[id] = new Monster { id = id, name = name, description = name + "です。", category = category, race = race, rarity = rarity,
				element = element, skill1 = s1, skill2 = s2, skill3 = s3, leaderSkill = leader, displayOrder = id, characterVoiceName = "voice_" + id,
				minLifePoint = life, maxLifePoint = life * 3, minAttackPower = attack, maxAttackPower = attack * 3, minCurePower = cure,
				maxCurePower = cure * 3, minSpeed = speed, maxSpeed = speed * 2, defensePower = attack / 4 };
		}

		MaterialMonster Material(long id)
		{
			var m = Monsters[id];
			return new MaterialMonster { id = m.id, name = m.name, rarity = m.rarity, element = m.element };
		}

		void AddQuest(long id, long areaId, int level, int priority, string name, int questPoint, long[][] waves, int userExp, int monsterExp, int gold, long keyAreaId)
		{
			var q = new Quest { id = id, areaId = areaId, level = level, priority = priority, name = name, questPoint = questPoint,
				waves = new List<QuestWave>(), missions = new List<QuestMission>(), userExp = userExp, monsterExp = monsterExp, gold = gold, keyAreaId = keyAreaId };
			for (int w = 0; w < waves.Length; w++)
			{
				var wave = new QuestWave { priority = w + 1, monsterCount = waves[w].Length };
				for (int i = 0; i < waves[w].Length; i++)
				{
					var qm = new QuestMonster { priority = i + 1, monster = EnemyMonster(waves[w][i], level * 3),
						strategies = new List<QuestMonsterStrategy> { new QuestMonsterStrategy { threshold = 100, rotationOrder = 1, weight = 100, kind = "Attack", value = 0 } } };
					if (i == 0) qm.drop = new QuestMonsterDrop { monster = EnemyMonster(w == waves.Length - 1 ? 4 : 10, 1), isPlus = false };
					if (i == 0) wave.appearMonster1 = qm; else if (i == 1) wave.appearMonster2 = qm; else wave.appearMonster3 = qm;
				}
				q.waves.Add(wave);
			}
			Quests.Add(q);
		}

		UserMonster EnemyMonster(long monsterId, int level)
		{
			return NewUserMonster(0, 0, Monsters[monsterId], level);
		}

		public UserMonster NewUserMonster(long id, long userId, Monster monster, int level)
		{
			var param = ParameterOf(monster);
			var lv = Math.Min(level, param.levels.Count);
			return new UserMonster { id = id, userId = userId, monster = monster, level = lv, exp = param.levels[lv - 1].exp,
				currentLoveLevel = LoveLevels[0], nextLoveLevel = LoveLevels[1], loveExp = 0,
				skill1Level = monster.skill1 != null ? 1 : 0, skill2Level = monster.skill2 != null ? 1 : 0, skill3Level = monster.skill3 != null ? 1 : 0,
				gotTime = State.Format(DateTime.Now) };
		}

		public MonsterParameter ParameterOf(Monster m)
		{
			return Parameters.First(p => p.rarity == m.rarity && p.category == m.category && p.subCategory == m.subCategory);
		}

		public UserLevel LevelOf(long exp)
		{
			return UserLevels.Last(l => l.exp <= exp);
		}

		public MonsterLoveLevel LoveLevelOf(long loveExp)
		{
			return LoveLevels.Last(l => l.exp <= loveExp);
		}
	}
}
