// Part of the stand-in for the game's server: master data and downloads (configuration, help, quests, album, monsters, banners, font, notice pages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class MasterEndpoints
	{
		// a 1x1 PNG: the banner images of the stand-in
		static readonly byte[] BannerImage = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
		static readonly byte[] DefaultFont = Encoding.UTF8.GetBytes("MOEFAN-DEFAULT-FONT placeholder (stand-in for the font asset bundle)\n");

		public static void Map(ServerHost h)
		{
			h.Get("resources/fonts/default", r => Results.Bytes(DefaultFont, "application/octet-stream"), false);

			h.Get("help", r => Req.Ok(r.State.Seed.Helps), false);

			h.Get("configurations", r =>
			{
				var m = r.State.Seed.Monsters;
				return Req.Ok(new
				{
					continueUseStone = 5, recoverQuestPointStone = 5, extendMaxMonsterStockStone = 5, extendMaxMonsterStockCount = 5,
					limitMaxMonsterStock = 100,
					resourceDownloadImageMonsters = new[] { m[1], m[2] },
					loadingImageMonsters = new[] { m[1], m[2], m[3] },
					loadingTips = new[] { new { title = "睦み点", description = "睦み点は時間で回復します。" },
						new { title = "進化", description = "素材を集めると精霊が進化します。" } },
					serialCodeActive = true, emoteBustReactionActive = true, tapjoyOfferWallActive = false,
					noticeTopUrl = BaseUrl(r) + "webview/notice",
					giveGachaPointForFriend = 10, giveGachaPointForOther = 5,
					swipeAdditionalLoveValue = 1.0f, tapAdditionalLoveValue = 0.5f, tutorialSwipeAdditionalLoveValue = 2.0f, tutorialTapAdditionalLoveValue = 1.0f,
					emoteBustActionScale = 10000
				});
			});

			h.Get("users/@me/quests", r =>
			{
				var s = r.State;
				var u = r.User;
				var now = DateTime.Now;
				return Req.Ok(new
				{
					areas = s.Seed.Areas,
					quests = s.OpenedQuests(u),
					clearedQuests = u.clearedQuestIds.Select(id => new { id = id }),
					userAreaKeys = s.AreaKeysOf(u),
					userUnlockAreas = u.unlockedAreas.Where(a => a.Value > now).Select(a => new { areaId = a.Key,
						unlockRemainingSeconds = (long)(a.Value - now).TotalSeconds, baseTime = State.Format(now) }),
					categoryMessages = new[] { new { message = "どこへ行きましょうか？", timeline = "quest_top", voiceId = "quest_top" } }
				});
			});

			h.Post("users/@me/areas/{areaId}/unlock", r =>
			{
				var u = r.User;
				var area = r.State.Seed.Areas.FirstOrDefault(a => a.id == r.Route("areaId"));
				if (area == null || area.areaKey == null) return Req.Error("not_found");
				int keys;
				u.areaKeys.TryGetValue(area.areaKey.id, out keys);
				if (keys < 1) return Req.Error("shortage_area_key");
				u.areaKeys[area.areaKey.id] = keys - 1;
				var now = DateTime.Now;
				u.unlockedAreas[area.id] = now.AddSeconds(area.unlockSeconds);
				return Req.Created(new { areaId = area.id, unlockRemainingSeconds = area.unlockSeconds, baseTime = State.Format(now) });
			});

			h.Get("users/@me/albums", r =>
			{
				var u = r.User;
				var monsters = r.State.Seed.Monsters.Values.Where(m => m.category != "Enemy").ToList();
				return Req.Ok(new
				{
					albumInfo = new { myWifeRaceCount = monsters.Where(m => u.ownedMonsterIds.Contains(m.id) && m.category == "Normal").Select(m => m.race).Distinct().Count() },
					albumMonsters = monsters.Select(m => new { isOwned = u.ownedMonsterIds.Contains(m.id), monster = m })
				});
			});

			h.Get("monsters/recipes", r => Req.Ok(r.State.Seed.Recipes));
			h.Get("monsters/parameters", r => Req.Ok(r.State.Seed.Parameters));

			h.Get("banners", r => Req.Ok(r.State.Seed.Banners));
			h.Get("banners/{bannerId}", r =>
			{
				if (!r.State.Seed.Banners.Any(b => b.id == r.Route("bannerId"))) return Req.Error("not_found", 404);
				return Results.Bytes(BannerImage, "image/png");
			});

			h.Get("serial_code_campaigns", r => Req.Ok(r.State.Seed.Campaigns));
			h.Post("serial_code_campaigns/{campaignId}", r =>
			{
				var s = r.State;
				var c = s.Seed.Campaigns.FirstOrDefault(x => x.id == r.Route("campaignId"));
				var code = r.Str("code") ?? "";
				if (c == null || !c.codes.ContainsKey(code)) return Req.Error("invalid_code");
				if (r.User.registeredCampaigns.Contains(c.id)) return Req.Error("registered");
				if (c.codes[code]) return Req.Error("consumed");
				c.codes[code] = true;
				r.User.registeredCampaigns.Add(c.id);
				var p = s.AddPresent(r.User.id, c.itemKind, c.itemId, c.itemCount, c.title);
				return Req.Created(new { userPresent = p });
			});

			h.Post("invitations", r =>
			{
				var s = r.State;
				var inviter = s.Users.Values.FirstOrDefault(u => u.aliasId == r.Str("aliasId"));
				if (inviter == null || inviter.id == r.User.id) return Req.Error("invalid_alias_id");
				if (r.User.invited) return Req.Error("registered");
				r.User.invited = true;
				s.AddPresent(inviter.id, "Stone", 0, 5, "招待のお礼");
				var p = s.AddPresent(r.User.id, "Stone", 0, 5, "招待特典");
				return Req.Created(new { userPresent = p });
			});

			h.Get("webview/{*page}", r => Page(r));
			h.Post("webview/{*page}", r => Page(r));
		}

		public static string BaseUrl(Req r)
		{
			return r.Context.Request.Scheme + "://" + r.Context.Request.Host + "/";
		}

		static IResult Page(Req r)
		{
			var page = (string)r.Context.Request.RouteValues["page"] ?? "notice";
			var body = new StringBuilder();
			body.Append("<html><head><meta charset=\"utf-8\"><title>お知らせ</title></head><body>");
			if (page == "notice")
			{
				body.Append("<h1>お知らせ</h1><ul>");
				body.Append("<li><a href=\"" + BaseUrl(r) + "webview/notice/1\">精霊召喚開催中</a></li>");
				body.Append("<li><a href=\"" + BaseUrl(r) + "webview/notice/2\">シリアルコードキャンペーン</a></li>");
				body.Append("</ul><a href=\"uniwebview://close\">閉じる</a>");
			}
			else
			{
				body.Append("<h1>" + System.Net.WebUtility.HtmlEncode(page) + "</h1><p>" + r.User.nickname + "さんへのお知らせです。</p>");
				body.Append("<a href=\"" + BaseUrl(r) + "webview/notice\">戻る</a>");
			}
			body.Append("</body></html>");
			return Results.Content(body.ToString(), "text/html; charset=utf-8");
		}
	}
}
