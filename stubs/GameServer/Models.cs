// Part of the stand-in for the game's server: the JSON shapes the client's entities read (field names as the client names them).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace GameServer
{
	public class UserLevel { public int level; public int maxQuestPoint; public int maxFriendCount; public long exp; }
	public class UserWallet { public long stone; public long freeStone; public long usedMoneyInThisMonth; }

	public class User
	{
		public long id;
		public string aliasId;
		public string nickname;
		public UserLevel currentLevel;
		public UserLevel nextLevel;
		public long exp;
		public long gold;
		public long gachaPoint;
		public int questPoint;
		public int datePoint;
		public int maxMonsterStockCount;
		public UserWallet wallet;
		public long leaderUserMonsterId;
		public long questPointRecoverySeconds;
		public long datePointRecoverySeconds;
		public long oneQuestPointRecoverySeconds;
		public long oneDatePointRecoverySeconds;
		public string tutorialStatus;

		// the server's own bookkeeping (never sent)
		[JsonIgnore] public string username;
		[JsonIgnore] public string password;
		[JsonIgnore] public System.DateTime questPointAt;
		[JsonIgnore] public System.DateTime datePointAt;
		[JsonIgnore] public System.DateTime lastAccessed;
		[JsonIgnore] public string loginBonusDay;
		[JsonIgnore] public int gachaTickets;
		[JsonIgnore] public bool invited;
		[JsonIgnore] public HashSet<long> ownedMonsterIds = new HashSet<long>();
		[JsonIgnore] public HashSet<long> clearedQuestIds = new HashSet<long>();
		[JsonIgnore] public Dictionary<long, int> areaKeys = new Dictionary<long, int>();
		[JsonIgnore] public Dictionary<long, System.DateTime> unlockedAreas = new Dictionary<long, System.DateTime>();
		[JsonIgnore] public HashSet<long> registeredCampaigns = new HashSet<long>();
		[JsonIgnore] public HashSet<long> drawnGachas = new HashSet<long>();
		[JsonIgnore] public HashSet<long> completedMissionIds = new HashSet<long>();
	}

	public class MonsterLevel { public int level; public long exp; }
	public class MonsterLoveLevel { public int level; public long exp; }

	public class SkillWorkCondition { public string conditionType; public string conditionValue; }
	public class SkillParameter
	{
		public long id; public string ability; public string target; public bool isDefenseThrough; public string element;
		public string effectPattern; public SkillWorkCondition skillWorkCondition; public int power; public int duration; public int actionCount;
	}
	public class SkillLevel
	{
		public int level; public string description; public int recast;
		public int power1; public int duration1; public int power2; public int duration2; public int power3; public int duration3;
	}
	public class Skill
	{
		public long id; public string name; public string description; public string iconPattern; public bool isChainInitiation; public string voiceId;
		public SkillParameter skillParameter1; public SkillParameter skillParameter2; public SkillParameter skillParameter3;
		public long groupId; public List<SkillLevel> levels;
	}

	public class Monster
	{
		public long id; public string name; public string description; public string category; public int subCategory; public string race;
		public int rarity; public string element;
		public Skill skill1; public Skill skill2; public Skill skill3; public Skill leaderSkill;
		public long baseMonsterId; public long battleImageMonsterId; public string targetRace; public long displayOrder; public string characterVoiceName;
		public long minLifePoint; public long minAttackPower; public long minCurePower; public long minSpeed;
		public long maxLifePoint; public long maxAttackPower; public long maxCurePower; public long maxSpeed; public long defensePower;
	}

	public class UserMonster
	{
		public long id; public long userId; public int level;
		public MonsterLoveLevel currentLoveLevel; public MonsterLoveLevel nextLoveLevel; public long loveExp;
		public long exp; public int lifePointPlus; public int attackPowerPlus; public int curePowerPlus; public int speedPlus;
		public int skill1Level; public int skill2Level; public int skill3Level;
		public bool protection; public string gotTime; public Monster monster;
	}

	public class MonsterParameter
	{
		public int rarity; public string category; public int subCategory; public long baseGrownExp; public long enhancementGold; public int baseGold;
		public List<MonsterLevel> levels;
	}
	public class MaterialMonster { public long id; public string name; public int rarity; public string element; }
	public class MonsterRecipe
	{
		public long id; public long fromMonsterId; public Monster toMonster;
		public MaterialMonster materialMonster1; public MaterialMonster materialMonster2; public MaterialMonster materialMonster3;
		public MaterialMonster materialMonster4; public MaterialMonster materialMonster5; public long gold;
	}

	public class AreaKey { public long id; public string name; public string description; }
	public class AreaTeamCapacity { public int level; public int capacity; }
	public class Area
	{
		public long id; public string name; public string description; public string timeline; public string voiceId; public string category;
		public int displayOrder; public AreaKey areaKey; public string daysOfWeek; public long backgroundImageId;
		public string openTime; public string closeTime; public List<AreaTeamCapacity> capacities;
		[JsonIgnore] public long unlockSeconds;
	}
	public class QuestMonsterStrategy { public int threshold; public int rotationOrder; public int weight; public string kind; public int value; public bool isWarning; }
	public class QuestMonsterDrop { public UserMonster monster; public bool isPlus; }
	public class QuestMonster { public int priority; public UserMonster monster; public QuestMonsterDrop drop; public List<QuestMonsterStrategy> strategies; }
	public class QuestWave { public int priority; public int monsterCount; public QuestMonster appearMonster1; public QuestMonster appearMonster2; public QuestMonster appearMonster3; }
	public class QuestMissionReward { public string itemKind; public long itemId; public long itemCount; }
	public class QuestMission { public long id; public string name; public bool isCompleted; public QuestMissionReward reward; }
	public class Quest
	{
		public long id; public long areaId; public int level; public int priority; public string name; public int questPoint;
		public List<QuestWave> waves; public List<QuestMission> missions;
		[JsonIgnore] public int userExp; [JsonIgnore] public int monsterExp; [JsonIgnore] public int gold; [JsonIgnore] public long keyAreaId;

		/// <summary>The quest as that user sees it: its missions completed as the user completed them.</summary>
		public Quest For(User u)
		{
			var q = (Quest)MemberwiseClone();
			q.missions = missions.Select(m => new QuestMission { id = m.id, name = m.name, reward = m.reward, isCompleted = u.completedMissionIds.Contains(m.id) }).ToList();
			return q;
		}
	}
	public class QuestTransaction
	{
		public long id; public string expiryTime; public User user; public List<UserMonster> monsters; public Quest quest; public Area area;
		[JsonIgnore] public long userId; [JsonIgnore] public long helperUserId; [JsonIgnore] public bool finished;
	}

	public class Banner
	{
		public long id; public string name; public long priority; public string category; public string messages; public string action;
		public string actionValue; public string openTime; public string closeTime; public string hash;
	}
	public class GachaTradePatternType { public string method; public string name; public long cost; public long firstCost; public long ownedAmount; }
	public class Gacha
	{
		public long id; public string name; public string description; public bool isFirst; public GachaTradePatternType tradePatternType;
		[JsonIgnore] public List<long> pool;
	}
	public class HelpTips { public string title; public string body; }
	public class Help { public string category; public List<HelpTips> tips; }

	public class UserPresent
	{
		public long id; public string itemKind; public long itemId; public long itemCount; public int monsterLevel;
		public int monsterLifePointPlus; public int monsterAttackPowerPlus; public int monsterCurePowerPlus; public int monsterSpeedPlus;
		public string name; public string description; public string expiryTime; public string deliveredTime;
		[JsonIgnore] public long userId;
	}
	public class UserPresentReceivedHistory
	{
		public long id; public string itemKind; public long itemId; public long itemCount; public string name; public string description; public string receivedTime;
		[JsonIgnore] public long userId;
	}
	public class SimpleUser { public long id; public string aliasId; public string nickname; public int level; public string lastAccessedTime; public UserMonster leaderUserMonster; }
	// UserFriend, UserFriendSentPetition and UserFriendReceivedPetition share this shape
	public class Relation
	{
		public long id; public string formedTime; public string petitionedTime; public SimpleUser user;
		[JsonIgnore] public long fromUserId; [JsonIgnore] public long toUserId;
	}
	public class SerialCodeCampaign
	{
		public long id; public string title; public string openTime; public string closeTime;
		[JsonIgnore] public Dictionary<string, bool> codes; [JsonIgnore] public string itemKind; [JsonIgnore] public long itemId; [JsonIgnore] public long itemCount;
	}
	public class PaymentItem { public string productId; public string name; public string description; public int price; public int coin; }
	public class DownloadResource { public string kind; public string file; public string hash; [JsonIgnore] public byte[] bytes; }
}
