// Part of the stand-in for the game's server: the in-memory state (users, tokens, monsters, friends, presents, transactions).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public class Token
	{
		public string value;
		public long userId;
		public DateTime expiresAt;
	}

	public class State
	{
		public const int AccessTokenSeconds = 3600;
		public const int OneQuestPointSeconds = 300;
		public const int OneDatePointSeconds = 1800;
		public const int DatePointMax = 5;
		public const int PetitionLimit = 10;
		public static readonly string[] NgWords = { "badword", "ばか", "fuck" };

		public readonly Seed Seed = new Seed();
		public readonly Dictionary<long, User> Users = new Dictionary<long, User>();
		public readonly Dictionary<long, UserMonster> UserMonsters = new Dictionary<long, UserMonster>();
		public readonly Dictionary<string, Token> AccessTokens = new Dictionary<string, Token>();
		public readonly Dictionary<string, long> RefreshTokens = new Dictionary<string, long>();
		public readonly List<UserPresent> Presents = new List<UserPresent>();
		public readonly List<UserPresentReceivedHistory> Histories = new List<UserPresentReceivedHistory>();
		public readonly List<Relation> Friends = new List<Relation>();
		public readonly List<Relation> Petitions = new List<Relation>();
		public readonly Dictionary<long, QuestTransaction> Transactions = new Dictionary<long, QuestTransaction>();
		public readonly Dictionary<string, string> PurchasePayloads = new Dictionary<string, string>();
		public readonly HashSet<string> CreditedOrders = new HashSet<string>();
		public readonly Dictionary<string, object> TokenResults = new Dictionary<string, object>();
		public readonly Random Random = new Random(1234);
		public bool PurchaseVerificationAllowed;
		/// <summary>When set, every call whose X-App-Version header is missing or lower answers 400 unsupported_app_version.</summary>
		public string MinAppVersion;
		/// <summary>The tutorial step a new user starts at (a later one to check that step alone).</summary>
		public string NewUserTutorialStatus = "Story1";

		/// <summary>The level a new user's first monsters start at (capped at their top level, where evolution opens).</summary>
		public int NewUserMonsterLevel = 1;
		long nextId = 1000;

		public State()
		{
			// a player already there, whose leader helps new players in their quests
			CreateUser("ミナ");
		}

		public long NextId()
		{
			return ++nextId;
		}

		public static string Format(DateTime time)
		{
			return time.ToString("yyyy-MM-dd HH:mm:ss");
		}

		public static string Hex(int bytes)
		{
			var b = new byte[bytes];
			System.Security.Cryptography.RandomNumberGenerator.Fill(b);
			return Convert.ToHexString(b).ToLowerInvariant();
		}

		public static T Clone<T>(T value)
		{
			return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, ServerHost.JsonOptions), ServerHost.JsonOptions);
		}

		// ---- calls a test may make ----

		/// <summary>Expires every access token issued so far (requests with them answer 401 expired_token).</summary>
		public void ExpireAccessTokens()
		{
			lock (this) foreach (var t in AccessTokens.Values) t.expiresAt = DateTime.UtcNow.AddSeconds(-1);
		}

		/// <summary>Lets android/purchase/finish and ios/purchase credit purchases (they answer order_verify_failed otherwise).</summary>
		public void AllowPurchaseVerification(bool allow)
		{
			lock (this) PurchaseVerificationAllowed = allow;
		}

		/// <summary>Creates a user as users/ does; returns it (username and password set).</summary>
		public User CreateUser(string nickname)
		{
			lock (this)
			{
				var now = DateTime.Now;
				var u = new User { id = NextId(), nickname = nickname, username = Hex(8), password = Hex(8),
					exp = 0, gold = 10000, gachaPoint = 0, datePoint = DatePointMax, maxMonsterStockCount = 50,
					wallet = new UserWallet { stone = 0, freeStone = 30 }, tutorialStatus = NewUserTutorialStatus,
					oneQuestPointRecoverySeconds = OneQuestPointSeconds, oneDatePointRecoverySeconds = OneDatePointSeconds,
					questPointAt = now, datePointAt = now, lastAccessed = now };
				u.aliasId = (100000000 + u.id * 7).ToString();
				u.currentLevel = Seed.LevelOf(0);
				u.questPoint = u.currentLevel.maxQuestPoint;
				Users[u.id] = u;
				foreach (var monsterId in Seed.StarterMonsterIds) AddUserMonster(u, monsterId, NewUserMonsterLevel);
				u.leaderUserMonsterId = UserMonstersOf(u).First().id;
				Tick(u);
				return u;
			}
		}

		public User FindUserByUsername(string username)
		{
			lock (this) return Users.Values.FirstOrDefault(u => u.username == username);
		}

		/// <summary>Puts a present into the user's present box.</summary>
		public UserPresent AddPresent(long userId, string itemKind, long itemId, long itemCount, string name)
		{
			lock (this)
			{
				var p = new UserPresent { id = NextId(), userId = userId, itemKind = itemKind, itemId = itemId, itemCount = itemCount, monsterLevel = 1,
					name = name, description = name, deliveredTime = Format(DateTime.Now), expiryTime = Format(DateTime.Now.AddDays(30)) };
				Presents.Add(p);
				return p;
			}
		}

		// ---- shared rules ----

		public string IssueAccessToken(long userId)
		{
			var t = new Token { value = Hex(16), userId = userId, expiresAt = DateTime.UtcNow.AddSeconds(AccessTokenSeconds) };
			AccessTokens[t.value] = t;
			return t.value;
		}

		public string IssueRefreshToken(long userId)
		{
			var r = Hex(16);
			RefreshTokens[r] = userId;
			return r;
		}

		public IEnumerable<UserMonster> UserMonstersOf(User u)
		{
			return UserMonsters.Values.Where(m => m.userId == u.id).OrderBy(m => m.id);
		}

		public UserMonster AddUserMonster(User u, long monsterId, int level)
		{
			var um = Seed.NewUserMonster(NextId(), u.id, Seed.Monsters[monsterId], level);
			UserMonsters[um.id] = um;
			u.ownedMonsterIds.Add(monsterId);
			return um;
		}

		/// <summary>Adds a monster to the box, or to the present box when the box is full. Returns GotUserMonster.</summary>
		public object GiveMonster(User u, long monsterId, int level)
		{
			var isFirst = !u.ownedMonsterIds.Contains(monsterId);
			if (UserMonstersOf(u).Count() >= u.maxMonsterStockCount)
			{
				var p = AddPresent(u.id, "Monster", monsterId, 1, Seed.Monsters[monsterId].name);
				p.monsterLevel = level;
				var um = Seed.NewUserMonster(0, u.id, Seed.Monsters[monsterId], level);
				return new { isFirst = isFirst, isInPresentBox = true, monster = um };
			}
			return new { isFirst = isFirst, isInPresentBox = false, monster = AddUserMonster(u, monsterId, level) };
		}

		/// <summary>Recovers quest and date points by elapsed time and sets the seconds the client shows.</summary>
		public void Tick(User u)
		{
			var now = DateTime.Now;
			u.currentLevel = Seed.LevelOf(u.exp);
			var next = Seed.UserLevels.FirstOrDefault(l => l.level == u.currentLevel.level + 1);
			u.nextLevel = next;
			u.questPointRecoverySeconds = Recover(ref u.questPoint, ref u.questPointAt, u.currentLevel.maxQuestPoint, OneQuestPointSeconds, now);
			u.datePointRecoverySeconds = Recover(ref u.datePoint, ref u.datePointAt, DatePointMax, OneDatePointSeconds, now);
		}

		static long Recover(ref int point, ref DateTime at, int max, int one, DateTime now)
		{
			if (point >= max) { at = now; return 0; }
			var n = (long)(now - at).TotalSeconds / one;
			if (n > 0)
			{
				point = (int)Math.Min(max, point + n);
				at = at.AddSeconds(n * one);
				if (point >= max) { at = now; return 0; }
			}
			return (long)(max - point) * one - (long)(now - at).TotalSeconds;
		}

		/// <summary>Spends points from a point that may be full; the recovery clock starts when it leaves full.</summary>
		public void SpendQuestPoint(User u, int amount)
		{
			if (u.questPoint >= u.currentLevel.maxQuestPoint) u.questPointAt = DateTime.Now;
			u.questPoint -= amount;
			Tick(u);
		}

		public void SpendDatePoint(User u, int amount)
		{
			if (u.datePoint >= DatePointMax) u.datePointAt = DateTime.Now;
			u.datePoint -= amount;
			Tick(u);
		}

		/// <summary>Spends stones, free stones first. False when the user has too few.</summary>
		public bool SpendStone(User u, long amount)
		{
			if (u.wallet.stone + u.wallet.freeStone < amount) return false;
			var free = Math.Min(u.wallet.freeStone, amount);
			u.wallet.freeStone -= free;
			u.wallet.stone -= amount - free;
			return true;
		}

		/// <summary>Grants an item of Item.Kind; a monster goes to the box. Returns the received monster or null.</summary>
		public UserMonster GrantItem(User u, string kind, long itemId, long count, int monsterLevel)
		{
			switch (kind)
			{
				case "Gold": u.gold += count; break;
				case "Stone": u.wallet.freeStone += count; break;
				case "GachaTicket": u.gachaTickets += (int)count; break;
				case "GachaPoint": u.gachaPoint += count; break;
				case "QuestPoint": u.questPoint += (int)count; Tick(u); break;
				case "AreaKey":
					int keys;
					u.areaKeys.TryGetValue(itemId, out keys);
					u.areaKeys[itemId] = keys + (int)count;
					break;
				case "Monster": return AddUserMonster(u, itemId, Math.Max(1, monsterLevel));
			}
			return null;
		}

		public SimpleUser SimpleUserOf(User u)
		{
			Tick(u);
			UserMonster leader;
			UserMonsters.TryGetValue(u.leaderUserMonsterId, out leader);
			return new SimpleUser { id = u.id, aliasId = u.aliasId, nickname = u.nickname, level = u.currentLevel.level,
				lastAccessedTime = Format(u.lastAccessed), leaderUserMonster = leader };
		}

		public List<UserAreaKeyView> AreaKeysOf(User u)
		{
			var list = new List<UserAreaKeyView>();
			foreach (var area in Seed.Areas.Where(a => a.areaKey != null))
			{
				int count;
				u.areaKeys.TryGetValue(area.areaKey.id, out count);
				list.Add(new UserAreaKeyView { count = count, areaKey = area.areaKey });
			}
			return list;
		}

		/// <summary>A normal area's quests open one by one (by level, then priority) as the one before is cleared; a special area's quests are all open.</summary>
		public List<Quest> OpenedQuests(User u)
		{
			var list = new List<Quest>();
			foreach (var area in Seed.Areas)
			{
				var quests = Seed.Quests.Where(q => q.areaId == area.id).OrderBy(q => q.level).ThenBy(q => q.priority).ToList();
				for (int i = 0; i < quests.Count; i++)
				{
					if (area.category == "Normal" && i > 0 && !u.clearedQuestIds.Contains(quests[i - 1].id)) break;
					list.Add(quests[i].For(u));
				}
			}
			return list;
		}

		public bool IsFriend(long a, long b)
		{
			return Friends.Any(f => (f.fromUserId == a && f.toUserId == b) || (f.fromUserId == b && f.toUserId == a));
		}
	}

	public class UserAreaKeyView { public int count; public AreaKey areaKey; }
}
