// Part of the stand-in for the game's server: friends and petitions, user search, presents and the login bonus.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class SocialEndpoints
	{
		public static void Map(ServerHost h)
		{
			h.Get("users/@me/friends", r => Req.Ok(r.State.Friends.Where(f => f.fromUserId == r.User.id || f.toUserId == r.User.id)
				.Select(f => View(r, f, f.fromUserId == r.User.id ? f.toUserId : f.fromUserId)).ToList()));

			h.Get("users/@me/friends/recommends", r =>
			{
				var s = r.State;
				var me = r.User.id;
				return Req.Ok(s.Users.Values.Where(x => x.id != me && !s.IsFriend(x.id, me) && Petition(s, me, x.id) == null && Petition(s, x.id, me) == null)
					.OrderByDescending(x => x.lastAccessed).Take(10).Select(x => s.SimpleUserOf(x)).ToList());
			});

			h.Get("users/search", r =>
			{
				var found = r.State.Users.Values.FirstOrDefault(x => x.aliasId == r.Str("aliasId") && x.id != r.User.id);
				if (found == null) return Req.Error("user_not_found");
				return Req.Ok(r.State.SimpleUserOf(found));
			});

			h.Get("users/@me/friends/petitions/sent", r => Req.Ok(r.State.Petitions.Where(p => p.fromUserId == r.User.id)
				.Select(p => View(r, p, p.toUserId)).ToList()));
			h.Get("users/@me/friends/petitions/received", r => Req.Ok(r.State.Petitions.Where(p => p.toUserId == r.User.id)
				.Select(p => View(r, p, p.fromUserId)).ToList()));

			h.Post("users/@me/friends/petitions", r =>
			{
				var s = r.State;
				var me = r.User;
				User target;
				if (!s.Users.TryGetValue(r.Long("targetUserId"), out target) || target.id == me.id) return Req.Error("user_not_found");
				if (s.IsFriend(me.id, target.id)) return Req.Error("already_friend");
				if (Petition(s, me.id, target.id) != null) return Req.Error("already_petitioned");
				if (FriendCount(s, me) >= me.currentLevel.maxFriendCount) return Req.Error("exceed_limit_for_own");
				s.Tick(target);
				if (FriendCount(s, target) >= target.currentLevel.maxFriendCount) return Req.Error("exceed_limit_for_other");
				if (s.Petitions.Count(p => p.fromUserId == me.id) >= State.PetitionLimit) return Req.Error("exceed_petition_limit_for_own");
				if (s.Petitions.Count(p => p.toUserId == target.id) >= State.PetitionLimit) return Req.Error("exceed_petition_limit_for_other");
				var petition = new Relation { id = s.NextId(), petitionedTime = State.Format(DateTime.Now), fromUserId = me.id, toUserId = target.id };
				s.Petitions.Add(petition);
				return Req.Created(View(r, petition, target.id));
			});

			h.Post("users/@me/friends/petitions/sent/{userId}/cancel", r =>
			{
				var p = Petition(r.State, r.User.id, r.Route("userId"));
				if (p == null) return Req.Error("petition_not_found");
				r.State.Petitions.Remove(p);
				return Req.Created(View(r, p, p.toUserId));
			});

			h.Post("users/@me/friends/petitions/received/{userId}/approve", r =>
			{
				var s = r.State;
				var p = Petition(s, r.Route("userId"), r.User.id);
				if (p == null) return Req.Error("petition_not_found");
				var other = s.Users[p.fromUserId];
				s.Tick(other);
				if (FriendCount(s, r.User) >= r.User.currentLevel.maxFriendCount) return Req.Error("exceed_limit_for_own");
				if (FriendCount(s, other) >= other.currentLevel.maxFriendCount) return Req.Error("exceed_limit_for_other");
				s.Petitions.Remove(p);
				var back = Petition(s, r.User.id, other.id);
				if (back != null) s.Petitions.Remove(back);
				var friend = new Relation { id = s.NextId(), formedTime = State.Format(DateTime.Now), fromUserId = other.id, toUserId = r.User.id };
				s.Friends.Add(friend);
				return Req.Created(new { friend = View(r, friend, other.id), approvedPetition = View(r, p, other.id) });
			});

			h.Post("users/@me/friends/petitions/received/{userId}/refuse", r =>
			{
				var p = Petition(r.State, r.Route("userId"), r.User.id);
				if (p == null) return Req.Error("petition_not_found");
				r.State.Petitions.Remove(p);
				return Req.Created(View(r, p, p.fromUserId));
			});

			h.Post("users/@me/friends/{userId}/remove", r =>
			{
				var other = r.Route("userId");
				var f = r.State.Friends.FirstOrDefault(x => (x.fromUserId == r.User.id && x.toUserId == other) || (x.fromUserId == other && x.toUserId == r.User.id));
				if (f == null) return Req.Error("friend_not_found");
				r.State.Friends.Remove(f);
				return Req.Created(View(r, f, other));
			});

			h.Get("users/@me/presents", r => Req.Ok(PresentsOf(r)));

			h.Get("users/@me/presents/histories", r => Req.Ok(r.State.Histories.Where(x => x.userId == r.User.id).OrderByDescending(x => x.id).Take(50).ToList()));

			h.Post("users/@me/presents/receive", r =>
			{
				var s = r.State;
				var u = r.User;
				var received = new List<UserMonster>();
				var results = new List<object>();
				foreach (var id in r.List("ids").Distinct())
				{
					var p = PresentsOf(r).FirstOrDefault(x => x.id == id);
					if (p == null) continue;
					if (p.itemKind == "Monster" && s.UserMonstersOf(u).Count() >= u.maxMonsterStockCount)
					{
						results.Add(new { status = "Skip", reason = "MonsterStockFull", userPresent = p });
						continue;
					}
					var um = s.GrantItem(u, p.itemKind, p.itemId, p.itemCount, p.monsterLevel);
					if (um != null)
					{
						um.lifePointPlus = p.monsterLifePointPlus; um.attackPowerPlus = p.monsterAttackPowerPlus;
						um.curePowerPlus = p.monsterCurePowerPlus; um.speedPlus = p.monsterSpeedPlus;
						received.Add(um);
					}
					s.Presents.Remove(p);
					s.Histories.Add(new UserPresentReceivedHistory { id = p.id, userId = u.id, itemKind = p.itemKind, itemId = p.itemId, itemCount = p.itemCount,
						name = p.name, description = p.description, receivedTime = State.Format(DateTime.Now) });
					results.Add(new { status = "Receive", reason = (string)null, userPresent = p });
				}
				s.Tick(u);
				return Req.Created(new { user = u, receivedUserMonsters = received, userPresents = PresentsOf(r), results = results });
			});

			h.Post("users/@me/login_bonuses/receive", r =>
			{
				var u = r.User;
				var today = DateTime.Now.ToString("yyyy-MM-dd");
				object mainItem = null;
				if (u.loginBonusDay != today)
				{
					u.loginBonusDay = today;
					mainItem = new { id = 1, message = "今日もログインありがとう！", voiceId = "login_bonus_1",
						userPresent = r.State.AddPresent(u.id, "Gold", 0, 1000, "ログインボーナス") };
				}
				return Req.Created(new { user = u, mainItem = mainItem, eventItem = (object)null, donations = new object[0] });
			});
		}

		static List<UserPresent> PresentsOf(Req r)
		{
			var now = State.Format(DateTime.Now);
			return r.State.Presents.Where(p => p.userId == r.User.id && string.CompareOrdinal(p.expiryTime, now) > 0).OrderByDescending(p => p.id).ToList();
		}

		static Relation Petition(State s, long from, long to)
		{
			return s.Petitions.FirstOrDefault(p => p.fromUserId == from && p.toUserId == to);
		}

		static int FriendCount(State s, User u)
		{
			return s.Friends.Count(f => f.fromUserId == u.id || f.toUserId == u.id);
		}

		/// <summary>A friend or petition as the signed-in user sees it: `user` is the other side.</summary>
		static Relation View(Req r, Relation x, long otherUserId)
		{
			return new Relation { id = x.id, formedTime = x.formedTime, petitionedTime = x.petitionedTime, user = r.State.SimpleUserOf(r.State.Users[otherUserId]) };
		}
	}
}
