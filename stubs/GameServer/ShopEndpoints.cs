// Part of the stand-in for the game's server: gacha and payments (purchases are credited only when a test allows verification).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class ShopEndpoints
	{
		public static void Map(ServerHost h)
		{
			h.Get("gachas", r => Req.Ok(new { banners = r.State.Seed.Banners.Where(b => b.category == "Gacha").ToList(), gachas = GachasOf(r) }));

			h.Post("gachas/{gachaId}/draw", r => r.Once(() =>
			{
				var s = r.State;
				var u = r.User;
				var gacha = s.Seed.Gachas.FirstOrDefault(g => g.id == r.Route("gachaId"));
				if (gacha == null) return Req.Error("not_found");
				var method = gacha.tradePatternType.method;
				if (r.Str("method") != method) return Req.Error("invalid_request");
				var cost = u.drawnGachas.Contains(gacha.id) ? gacha.tradePatternType.cost : gacha.tradePatternType.firstCost;
				switch (method)
				{
					case "Stone":
						if (!s.SpendStone(u, cost)) return Req.Error("shortage_stone");
						break;
					case "GachaPoint":
						if (u.gachaPoint < cost) return Req.Error("shortage_gacha_point");
						u.gachaPoint -= cost;
						break;
					default:
						if (u.gachaTickets < cost) return Req.Error("shortage_gacha_ticket");
						u.gachaTickets -= (int)cost;
						break;
				}
				u.drawnGachas.Add(gacha.id);
				var got = s.GiveMonster(u, gacha.pool[s.Random.Next(gacha.pool.Count)], 1);
				// the tutorial's gacha leads to its result's step (the client renews its user from this answer)
				if (u.tutorialStatus != "Clear") u.tutorialStatus = "Gacha1Result";
				return Req.Created(new { user = u, drawTradePatternMethod = method, gotUserMonsters = new[] { got }, gachas = GachasOf(r) });
			}));

			foreach (var platform in new[] { "android", "ios" })
				h.Get(platform + "/items", r => Req.Ok(r.State.Seed.PaymentItems));

			h.Post("android/purchase/start", r =>
			{
				var item = r.State.Seed.PaymentItems.FirstOrDefault(i => i.productId == r.Str("productId"));
				if (item == null) return Req.Error("product_not_found");
				var payload = State.Hex(16);
				r.State.PurchasePayloads[payload] = r.User.id + ":" + item.productId;
				return Req.Created(new { payload = payload });
			});

			// purchaseData is the store's purchase JSON: orderId, productId, developerPayload (the payload from start)
			h.Post("android/purchase/finish", r => Credit(r, r.Str("purchaseData"), "orderId", "developerPayload"));

			// receipt: the store's receipt JSON: transactionId, productId
			h.Post("ios/purchase", r => Credit(r, r.Str("receipt"), "transactionId", null));
		}

		static List<Gacha> GachasOf(Req r)
		{
			var u = r.User;
			return r.State.Seed.Gachas.Select(g => new Gacha { id = g.id, name = g.name, description = g.description, isFirst = !u.drawnGachas.Contains(g.id),
				tradePatternType = new GachaTradePatternType { method = g.tradePatternType.method, name = g.tradePatternType.name, cost = g.tradePatternType.cost,
					firstCost = g.tradePatternType.firstCost,
					ownedAmount = g.tradePatternType.method == "Stone" ? u.wallet.stone + u.wallet.freeStone : g.tradePatternType.method == "GachaPoint" ? u.gachaPoint : u.gachaTickets } })
				.ToList();
		}

		static IResult Credit(Req r, string data, string orderKey, string payloadKey)
		{
			var s = r.State;
			if (!s.PurchaseVerificationAllowed || string.IsNullOrEmpty(data)) return Req.Error("order_verify_failed");
			JsonElement json;
			try { json = JsonDocument.Parse(data).RootElement; }
			catch (JsonException) { return Req.Error("order_verify_failed"); }
			JsonElement productId, orderId, payload;
			if (!json.TryGetProperty("productId", out productId) || !json.TryGetProperty(orderKey, out orderId)) return Req.Error("order_verify_failed");
			var item = s.Seed.PaymentItems.FirstOrDefault(i => i.productId == productId.GetString());
			if (item == null) return Req.Error("product_not_found");
			if (s.CreditedOrders.Contains(orderId.GetString())) return Req.Error("already_purchased");
			if (payloadKey != null)
			{
				string started;
				if (!json.TryGetProperty(payloadKey, out payload) || !s.PurchasePayloads.TryGetValue(payload.GetString() ?? "", out started)
					|| started != r.User.id + ":" + item.productId)
					return Req.Error("order_verify_failed");
				s.PurchasePayloads.Remove(payload.GetString());
			}
			s.CreditedOrders.Add(orderId.GetString());
			r.User.wallet.stone += item.coin;
			r.User.wallet.usedMoneyInThisMonth += item.price;
			return Req.Created(r.User);
		}
	}
}
