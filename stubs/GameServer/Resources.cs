// Part of the stand-in for the game's server: the downloadable resources (zip packages of password-zipped files) and their list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
	public static class Resources
	{
		public const long LatestVersion = 1;
		/// <summary>The password of each *_cmp.* file (the client's ResourceDownloadService.CompressPassword).</summary>
		public const string CompressPassword = "moefan-resource";

		static List<DownloadResource> list;

		public static void Map(ServerHost h)
		{
			h.Get("resources", r => Req.Json(new { entry = List(r.State.Seed), latestVersion = LatestVersion }, 200));
			h.Get("resources/{version}/{kind}/{file}", r =>
			{
				var res = List(r.State.Seed).FirstOrDefault(x => x.kind == (string)r.Context.Request.RouteValues["kind"] && x.file == (string)r.Context.Request.RouteValues["file"]);
				if (res == null || r.Route("version") != LatestVersion) return Req.Error("not_found", 404);
				return Results.Bytes(res.bytes, "application/zip");
			});
		}

		/// <summary>One package per kind: a plain zip whose entries are paths under the kind's folder ("101/begin_cmp.json"),
		/// each entry a zip with the password above holding the file the readers take out ("begin.json").</summary>
		static List<DownloadResource> List(Seed seed)
		{
			if (list != null) return list;
			var packages = new Dictionary<string, Dictionary<string, byte[]>>();
			var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
			var scenarios = packages["QuestScenario"] = new Dictionary<string, byte[]>();
			foreach (var q in seed.Quests)
			{
				var monster = seed.Monsters[1];
				foreach (var part in new[] { "begin", "end" })
				{
					var story = "{\"setting\":{\"backgroundId\":" + q.areaId + ",\"characters\":[{\"id\":" + monster.id + ",\"name\":\"" + monster.name
						+ "\",\"type\":\"Monster\",\"position\":\"Center\"}]},\"scenario\":{\"commands\":[{\"type\":\"Talk\",\"no\":1,\"value\":\""
						+ q.name + (part == "begin" ? "へ向かいましょう。" : "をクリアしました！") + "\",\"tag\":\"" + monster.name + "\"}]}}";
					scenarios[q.id + "/" + part + "_cmp.json"] = Zip(part + ".json", Encoding.UTF8.GetBytes(story), CompressPassword);
					var title = "{\"title\":\"" + q.name + "\",\"subTitle\":\"" + (part == "begin" ? "クエスト開始" : "クエスト終了") + "\"}";
					scenarios[q.id + "/" + part + "_title_cmp.json"] = Zip(part + "_title.json", Encoding.UTF8.GetBytes(title), CompressPassword);
				}
			}
			// area backgrounds: "<type>_<layer>_cmp.png" as the background controllers of ids 1 (sky tree) and 2 (graveyard) read them
			var backgrounds = packages["AreaBackground"] = new Dictionary<string, byte[]>();
			var skyTree = "fore back cloud middle waterfall_base waterfall_1 waterfall_2 waterfall_3 waterfall_4";
			var layers = new Dictionary<string, string> {
				{ "1/Normal", skyTree }, { "1/Boss", skyTree }, { "2/Normal", "back cloud" },
				{ "2/Boss", "middle back cloud fire_back_1 fire_back_2 fire_fore_1 fire_fore_2 fire_fore_3 illumination_1 illumination_2 illumination_3 illumination_4 lantern_1 lantern_2 lantern_3 lantern_base" } };
			foreach (var l in layers)
			{
				var type = l.Key.Split('/')[1];
				backgrounds[l.Key + "_cmp.png"] = Zip(type + ".png", png, CompressPassword);
				foreach (var layer in l.Value.Split(' '))
					backgrounds[l.Key + "_" + layer + "_cmp.png"] = Zip(type + "_" + layer + ".png", png, CompressPassword);
			}
			var icons = packages["SkillIcon"] = new Dictionary<string, byte[]>();
			foreach (var s in seed.Monsters.Values.SelectMany(m => new[] { m.skill1, m.skill2, m.skill3, m.leaderSkill }).Where(s => s != null).Distinct())
				foreach (var size in new[] { "large", "mini" })
				{
					var name = string.Format("{0:d10}_{1}", long.Parse(s.iconPattern), size);
					icons["ROOT/" + name + "_cmp.png"] = Zip(name + ".png", png, CompressPassword);
				}
			// monsters and NPCs: what MonsterResourceManager reads from DirectoryPath(Monster|NPC, id) (voices are left out: callers take null)
			var monsters = packages["Monster"] = new Dictionary<string, byte[]>();
			foreach (var m in seed.Monsters.Values) AddCharacter(monsters, m.id, m.name, png);
			// the tutorial's date partner (TutorialDateController), a character of the resources only
			AddCharacter(monsters, 52, "犬耳の女の子", png);
			var npcs = packages["NPC"] = new Dictionary<string, byte[]>();
			foreach (var id in new long[] { 1, 2, 3 }) AddCharacter(npcs, id, "リネア", png);

			var result = new List<DownloadResource>();
			foreach (var p in packages)
			{
				var bytes = Zip(p.Value, null);
				result.Add(new DownloadResource { kind = p.Key, file = p.Key.ToLowerInvariant() + ".zip", bytes = bytes,
					hash = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant() });
			}
			list = result;
			return list;
		}

		static void AddCharacter(Dictionary<string, byte[]> files, long id, string name, byte[] png)
		{
			Action<string, string, byte[]> add = (file, suffix, data) => files[id + "/" + file + "_cmp" + suffix] = Zip(file + suffix, data, CompressPassword);
			Func<string, string> action = talk => "{\"timeLine\":\"talk\",\"talk\":\"" + talk + "\",\"voice\":\"001\"}";
			var rect = "{\"x\":0,\"y\":0,\"width\":200,\"height\":300}";
			var position = Encoding.UTF8.GetBytes("{\"w\":200,\"h\":300,\"x\":0,\"y\":0}");
			foreach (var image in new[] { "battle", "icon", "battle_icon", "battle_attack_icon", "stand" }) add(image, ".png", png);
			add("emote", ".psb", Encoding.UTF8.GetBytes("E-mote placeholder " + id));
			add("home", ".json", Encoding.UTF8.GetBytes("{\"touchRect\":{\"all\":" + rect + ",\"bust\":" + rect + "},\"reactions\":{\"all\":["
				+ action("どうしたの？") + "],\"bust\":[" + action("きゃっ！") + "]},\"specialReaction\":" + action("ずっと一緒だよ") + ",\"sexual\":"
				+ action("もう、えっち！") + ",\"greetings\":[" + action("おかえりなさい、" + name + "です。") + "]}"));
			add("first_get", ".json", Encoding.UTF8.GetBytes("{\"talk\":\"" + name + "です。よろしくね！\",\"voice\":\"001\"}"));
			foreach (var talk in new[] { "quest_finish_result", "date_result_good", "date_result_great" })
				add(talk, ".json", Encoding.UTF8.GetBytes(action("楽しかったね！")));
			for (int level = 0; level <= 5; level++)
			{
				foreach (var part in new[] { "before", "after" })
					add("date_osawari_" + part + "_" + level, ".json", Encoding.UTF8.GetBytes("{\"setting\":{\"backgroundId\":1,\"characters\":[{\"id\":" + id
						+ ",\"name\":\"" + name + "\",\"type\":\"Monster\",\"position\":\"Center\"}]},\"scenario\":{\"commands\":[{\"type\":\"Talk\",\"no\":1,\"value\":\""
						+ (part == "before" ? "今日はどこに行く？" : "また一緒に来ようね。") + "\",\"tag\":\"" + name + "\"}]}}"));
				// the touch play as the tutorial's (Tutorial/Date1/Monster1_NadeNade.json): two stages, the second's talk ends it
				add("date_osawari_" + level, ".json", Encoding.UTF8.GetBytes("{\"kind\":\"Nadenade\",\"character\":{\"position\":{\"zoomInMoveY\":0,\"zoomUpMoveY\":0},"
					+ "\"touchRect\":{\"all\":" + rect + ",\"face\":" + rect + ",\"bust\":" + rect + "}},\"word\":{\"entry\":{\"first\":" + action("なでなでして？")
					+ ",\"second\":" + action("うれしい") + "}}}"));
			}
			foreach (var setting in new[] { "cutin_short", "cutin_large", "battle_result", "battle_pose" }) add(setting, ".json", position);
		}

		static byte[] Zip(string name, byte[] data, string password)
		{
			return Zip(new Dictionary<string, byte[]> { { name, data } }, password);
		}

		/// <summary>A zip of stored entries; with a password each entry is encrypted the traditional PKWARE way.</summary>
		static byte[] Zip(Dictionary<string, byte[]> entries, string password)
		{
			var output = new MemoryStream();
			var w = new BinaryWriter(output);
			var central = new MemoryStream();
			var c = new BinaryWriter(central);
			foreach (var e in entries)
			{
				var name = Encoding.UTF8.GetBytes(e.Key);
				var crc = Crc(e.Value);
				var data = password == null ? e.Value : Encrypt(e.Value, crc, password);
				var offset = (uint)output.Position;
				ushort flags = (ushort)((password == null ? 0 : 1) | 0x800);
				w.Write(0x04034b50u); w.Write((ushort)20); w.Write(flags); w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)0x21);
				w.Write(crc); w.Write((uint)data.Length); w.Write((uint)e.Value.Length); w.Write((ushort)name.Length); w.Write((ushort)0);
				w.Write(name); w.Write(data);
				c.Write(0x02014b50u); c.Write((ushort)20); c.Write((ushort)20); c.Write(flags); c.Write((ushort)0); c.Write((ushort)0); c.Write((ushort)0x21);
				c.Write(crc); c.Write((uint)data.Length); c.Write((uint)e.Value.Length); c.Write((ushort)name.Length); c.Write((ushort)0); c.Write((ushort)0);
				c.Write((ushort)0); c.Write((ushort)0); c.Write(0u); c.Write(offset); c.Write(name);
			}
			var centralOffset = (uint)output.Position;
			w.Write(central.ToArray());
			w.Write(0x06054b50u); w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)entries.Count); w.Write((ushort)entries.Count);
			w.Write((uint)central.Length); w.Write(centralOffset); w.Write((ushort)0);
			w.Flush();
			return output.ToArray();
		}

		static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
		{
			uint v = (uint)n;
			for (int k = 0; k < 8; k++) v = (v & 1) != 0 ? 0xEDB88320u ^ (v >> 1) : v >> 1;
			return v;
		}).ToArray();

		static uint Crc(uint crc, byte b) { return CrcTable[(crc ^ b) & 0xff] ^ (crc >> 8); }

		static uint Crc(byte[] data)
		{
			uint crc = 0xffffffffu;
			foreach (var b in data) crc = Crc(crc, b);
			return crc ^ 0xffffffffu;
		}

		static byte[] Encrypt(byte[] data, uint crc, string password)
		{
			uint k0 = 0x12345678, k1 = 0x23456789, k2 = 0x34567890;
			Action<byte> update = b =>
			{
				k0 = Crc(k0, b);
				k1 = (k1 + (k0 & 0xff)) * 134775813 + 1;
				k2 = Crc(k2, (byte)(k1 >> 24));
			};
			foreach (var b in Encoding.UTF8.GetBytes(password)) update(b);
			var header = new byte[12];
			new Random((int)crc).NextBytes(header);
			header[11] = (byte)(crc >> 24);
			var plain = header.Concat(data).ToArray();
			var result = new byte[plain.Length];
			for (int i = 0; i < plain.Length; i++)
			{
				uint t = (k2 | 2) & 0xffff;
				result[i] = (byte)(plain[i] ^ (byte)((t * (t ^ 1)) >> 8));
				update(plain[i]);
			}
			return result;
		}
	}
}
