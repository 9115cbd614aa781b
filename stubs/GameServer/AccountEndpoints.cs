// Part of the stand-in for the game's server: OAuth token, user creation, user info, nickname, tutorial finish.
using System.Linq;

namespace GameServer
{
	public static class AccountEndpoints
	{
		public static void Map(ServerHost h)
		{
			h.Post("token", r =>
			{
				var s = r.State;
				User user = null;
				string refresh = null;
				if (r.Str("grant_type") == "password")
				{
					user = s.Users.Values.FirstOrDefault(u => u.username == r.Str("username") && u.password == r.Str("password"));
					if (user == null) return Req.Error("invalid_grant");
					refresh = s.IssueRefreshToken(user.id);
				}
				else if (r.Str("grant_type") == "refresh_token")
				{
					long userId;
					refresh = r.Str("refresh_token") ?? "";
					if (!s.RefreshTokens.TryGetValue(refresh, out userId)) return Req.Error("invalid_grant");
					user = s.Users[userId];
				}
				else
				{
					return Req.Error("unsupported_grant_type");
				}
				return Req.Json(new { access_token = s.IssueAccessToken(user.id), refresh_token = refresh, token_type = "Bearer",
					expires_in = "" + State.AccessTokenSeconds }, 200);
			}, false);

			h.Post("users", r =>
			{
				var nickname = r.Str("nickname");
				if (string.IsNullOrEmpty(nickname)) return Req.Error("invalid_request");
				if (IsNg(nickname)) return Req.Error("ng_word");
				var u = r.State.CreateUser(nickname);
				return Req.Created(new { id = u.id, username = u.username, password = u.password });
			}, false);

			h.Get("users/@me", r => Req.Ok(r.User));

			h.Put("users/@me", r =>
			{
				var nickname = r.Str("nickname");
				if (string.IsNullOrEmpty(nickname)) return Req.Error("invalid_request");
				if (IsNg(nickname)) return Req.Error("ng_word");
				r.User.nickname = nickname;
				return Req.Created(r.User);
			});

			h.Put("users/@me/finish_tutorial", r =>
			{
				r.User.tutorialStatus = "Clear";
				return Req.Created(r.User);
			});
		}

		static bool IsNg(string nickname)
		{
			return State.NgWords.Any(w => nickname.ToLowerInvariant().Contains(w));
		}
	}
}
