// Part of the stand-in for the game's server: the host (start, maintenance, bearer auth, parameters, JSON answers).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public class Program
	{
		public static void Main(string[] args)
		{
			string url = "http://127.0.0.1:5080";
			string maintenance = null;
			string tutorial = null;
			string starterLevel = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--urls") url = args[i + 1];
				if (args[i] == "--maintenance") maintenance = args[i + 1];
				if (args[i] == "--tutorial") tutorial = args[i + 1];
				if (args[i] == "--starter-level") starterLevel = args[i + 1];
			}
			using (var host = ServerHost.Start(url, maintenance))
			{
				if (tutorial != null) host.State.NewUserTutorialStatus = tutorial;
				if (starterLevel != null) host.State.NewUserMonsterLevel = int.Parse(starterLevel);
				Console.WriteLine("Game server stand-in listening on " + host.Url + (maintenance != null ? " (maintenance)" : ""));
				host.App.WaitForShutdown();
			}
		}
	}

	/// <summary>One request: its parameters (query string and form fields), route values and the signed-in user.</summary>
	public class Req
	{
		public HttpContext Context;
		public Dictionary<string, string> Params = new Dictionary<string, string>();
		public User User;
		public State State;

		public string Str(string name)
		{
			string v;
			return Params.TryGetValue(name, out v) ? v : null;
		}

		public long Long(string name)
		{
			var v = Str(name);
			if (v == null) throw new ArgumentException(name);
			return long.Parse(v);
		}

		public long Route(string name)
		{
			return long.Parse((string)Context.Request.RouteValues[name]);
		}

		public bool Bool(string name)
		{
			return Str(name) == "true";
		}

		/// <summary>Values of indexed keys name[0], name[1]... in order.</summary>
		public List<long> List(string name)
		{
			var list = new List<long>();
			for (int i = 0; Str(name + "[" + i + "]") != null; i++) list.Add(long.Parse(Str(name + "[" + i + "]")));
			return list;
		}

		/// <summary>Answers a request that carries a one-time `token` once; a retry with the same token gets the first answer again.</summary>
		public IResult Once(Func<IResult> handler)
		{
			var key = User.id + ":" + Str("token");
			object done;
			if (Str("token") != null && State.TokenResults.TryGetValue(key, out done)) return (IResult)done;
			var result = handler();
			if (Str("token") != null) State.TokenResults[key] = result;
			return result;
		}

		public static IResult Json(object body, int status)
		{
			// written at once, so the answer shows the state as the handler left it
			return Results.Text(JsonSerializer.Serialize(body, ServerHost.JsonOptions), "application/json; charset=utf-8", System.Text.Encoding.UTF8, status);
		}

		public static IResult Ok(object entry) { return Json(new { entry = entry }, 200); }
		public static IResult Created(object entry) { return Json(new { entry = entry }, 201); }
		public static IResult Error(string code) { return Error(code, 400); }
		public static IResult Error(string code, int status) { return Json(new { error = code, error_description = code }, status); }
	}

	public class ServerHost : IDisposable
	{
		public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public WebApplication App;
		public State State = new State();
		public string Url;
		public string MaintenanceMessage;

		public static ServerHost Start(string url, string maintenanceMessage = null)
		{
			var host = new ServerHost { MaintenanceMessage = maintenanceMessage };
			var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.ClearProviders();
			builder.WebHost.UseUrls(url);
			host.App = builder.Build();
			host.App.Use(async (ctx, next) =>
			{
				if (host.MaintenanceMessage != null)
				{
					await Req.Json(new { message = host.MaintenanceMessage }, 503).ExecuteAsync(ctx);
					return;
				}
				Version version;
				var min = host.State.MinAppVersion;
				if (min != null && (!Version.TryParse(ctx.Request.Headers["X-App-Version"].ToString(), out version) || version < Version.Parse(min)))
				{
					await Req.Error("unsupported_app_version").ExecuteAsync(ctx);
					return;
				}
				await next();
			});
			AccountEndpoints.Map(host);
			MasterEndpoints.Map(host);
			MonsterEndpoints.Map(host);
			QuestEndpoints.Map(host);
			SocialEndpoints.Map(host);
			ShopEndpoints.Map(host);
			Resources.Map(host);
			host.App.StartAsync().Wait();
			host.Url = host.App.Urls.First().TrimEnd('/') + "/";
			return host;
		}

		public void Get(string path, Func<Req, IResult> handler, bool auth = true) { App.MapMethods("/" + path, new[] { "GET" }, Wrap(handler, auth)); }
		public void Post(string path, Func<Req, IResult> handler, bool auth = true) { App.MapMethods("/" + path, new[] { "POST" }, Wrap(handler, auth)); }
		public void Put(string path, Func<Req, IResult> handler, bool auth = true) { App.MapMethods("/" + path, new[] { "PUT" }, Wrap(handler, auth)); }

		RequestDelegate Wrap(Func<Req, IResult> handler, bool auth)
		{
			return async ctx =>
			{
				var req = new Req { Context = ctx, State = State };
				foreach (var q in ctx.Request.Query) req.Params[q.Key] = q.Value.ToString();
				if (ctx.Request.HasFormContentType)
				{
					var form = await ctx.Request.ReadFormAsync();
					foreach (var f in form) req.Params[f.Key] = f.Value.ToString();
				}
				else if (ctx.Request.ContentType != null && ctx.Request.ContentType.StartsWith("application/json"))
				{
					var body = await JsonSerializer.DeserializeAsync<Dictionary<string, JsonElement>>(ctx.Request.Body);
					foreach (var f in body) req.Params[f.Key] = f.Value.ValueKind == JsonValueKind.String ? f.Value.GetString() : f.Value.GetRawText();
				}
				IResult result;
				lock (State)
				{
					result = auth ? Authenticate(req) : null;
					if (result == null)
					{
						try
						{
							result = handler(req);
						}
						catch (Exception e) when (e is ArgumentException || e is FormatException || e is KeyNotFoundException || e is OverflowException)
						{
							result = Req.Error("invalid_request");
						}
					}
				}
				await result.ExecuteAsync(ctx);
			};
		}

		IResult Authenticate(Req req)
		{
			var header = req.Context.Request.Headers.Authorization.ToString();
			Token token;
			if (!header.StartsWith("Bearer ") || !State.AccessTokens.TryGetValue(header.Substring(7).Trim(), out token))
				return Req.Error("invalid_token", 401);
			if (token.expiresAt <= DateTime.UtcNow) return Req.Error("expired_token", 401);
			req.User = State.Users[token.userId];
			req.User.lastAccessed = DateTime.Now;
			State.Tick(req.User);
			return null;
		}

		public void Dispose()
		{
			App.StopAsync().Wait();
			((IDisposable)App).Dispose();
		}
	}
}
