/*
 * Loads per-monster resources from downloaded files. Each resource is a password-protected zip at
 * a path built from the monster or NPC directory, the resource name, a compression suffix and an
 * extension, and ReadEntry extracts the entry named after that resource. Images become sprites and
 * text is decoded as UTF-8. Voice bundles are unpacked to a temp file and loaded as AssetBundles.
 * The AnSync methods defer a read by one frame before handing its result to a callback.
 */
using System;
using System.IO;
using System.Text;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils.Images;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// モンスター（NPC含む）のリソース（画像、ボイス、E-mote、シナリオ、位置設定）を読み込む
	/// リソースダウンロードで保存したファイル（モンスターごとのディレクトリ、パスワード付きZip）から読む
	/// </summary>
	public class MonsterResourceManager : ApplicationSelririxMonoBehaviour<MonsterResourceManager>
	{
		/// <summary>
		/// Buffer size passed to the zip reader: 1 MiB, or 1,048,576 bytes.
		/// </summary>
		private static readonly int ReadBufferSize = 1 * 1024 * 1024;
		private static readonly string CompressSuffix = "_cmp";
		private static readonly string ImageSuffix = ".png";
		private static readonly string TextSuffix = ".json";
		private static readonly string EmoteSuffix = ".psb";
		private static readonly string SoundSuffix = ".unity3d";

		/// <summary>
		/// リネア（案内役のNPC）のID
		/// </summary>
		private static readonly long LineaId = 3;

		#region 画像

		public Sprite ReadBattleImage(long id)
		{
			return ReadImage(id, "battle");
		}

		public Sprite ReadIconImage(long id)
		{
			return ReadImage(id, "icon");
		}

		public void AnSyncReadIconImage(long id, Action<Sprite> callback)
		{
			StartCoroutine(AnSyncRead(() => ReadIconImage(id), callback));
		}

		public Sprite ReadBattleIconImage(long id)
		{
			return ReadImage(id, "battle_icon");
		}

		public Sprite ReadBattleAttackIconImage(long id)
		{
			return ReadImage(id, "battle_attack_icon");
		}

		public Sprite ReadStandImage(long id)
		{
			return ReadImage(id, "stand");
		}

		private Sprite ReadImage(long id, string name)
		{
			// Images are always read from the monster directory, never the NPC one.
			var bytes = ReadEntry(id, false, name, ImageSuffix);
			return SpriteUtil.CreateSpriteFromPngBytes(bytes);
		}

		#endregion

		#region ボイス

		public AudioClip ReadVoice(long id, string voiceId, bool isNPC = false)
		{
			string name = "voice_" + voiceId;
			string path = MakePath(id, isNPC, name, SoundSuffix);
			if (!FileStorageManager.Instance.Exists(path))
			{
				// A voice whose file does not exist returns null here and never reaches ReadEntry.
				return null;
			}

			// AssetBundle は一時ファイルから読む
			string tempFilename = path.Replace("/", "_");
			if (!FileStorageManager.Instance.ExistsTemp(tempFilename))
			{
				FileStorageManager.Instance.SaveTemp(tempFilename, ReadEntry(id, isNPC, name, SoundSuffix));
			}
			AssetBundle assetBundle = AssetBundle.CreateFromFile(FileStorageManager.Instance.MakeTempPath(tempFilename));
			UnityEngine.Object[] assets = assetBundle.LoadAllAssets();
			if (assets.Length == 0)
			{
				throw new IOException("not found asset bundle" + path);
			}
			AudioClip clip = (AudioClip)assets[0];
			// Unload(false) releases the bundle but keeps the loaded clip usable for the caller.
			assetBundle.Unload(false);
			return clip;
		}

		public AudioClip ReadVoice(long id, VoiceType voiceType, bool isNPC)
		{
			// The voice type's integer value is zero-padded to three digits, so 7 gives voice_007.
			return ReadVoice(id, "{0:000}".Formats((int)voiceType), isNPC);
		}

		public AudioClip ReadLineaVoice(string voiceId)
		{
			return ReadVoice(LineaId, voiceId, true);
		}

		/// <summary>
		/// ボイスの数（voice_001 から連番）
		/// </summary>
		public int CountVoice(long id, bool isNPC)
		{
			int count = 0;
			// Counts consecutive files from voice_001 and stops at the first gap, so with 001, 002
			// and 004 present the result is 2.
			while (FileStorageManager.Instance.Exists(MakePath(id, isNPC, "voice_{0:000}".Formats(count + 1), SoundSuffix)))
			{
				count++;
			}
			return count;
		}

		#endregion

		#region E-mote

		public byte[] ReadEmote(long id, bool isNPC = false)
		{
			return ReadEntry(id, isNPC, "emote", EmoteSuffix);
		}

		public void AnSyncReadEmote(long id, bool isNPC, Action<byte[]> callback)
		{
			StartCoroutine(AnSyncRead(() => ReadEmote(id, isNPC), callback));
		}

		#endregion

		#region シナリオ

		public string ReadHomeScenario(long id)
		{
			return ReadText(id, "home");
		}

		public string ReadFirstGetScenario(long id)
		{
			return ReadText(id, "first_get");
		}

		public string ReadQuestFinishResultScenario(long id)
		{
			return ReadText(id, "quest_finish_result");
		}

		public string ReadDateResultGoodScenario(long id)
		{
			return ReadText(id, "date_result_good");
		}

		public string ReadDateResultGreatScenario(long id)
		{
			return ReadText(id, "date_result_great");
		}

		public string ReadDateOsawariBeforeScenario(long id, int level)
		{
			return ReadText(id, "date_osawari_before_{0}".Formats(level));
		}

		public string ReadDateOsawariScenario(long id, int level)
		{
			return ReadText(id, "date_osawari_{0}".Formats(level));
		}

		public string ReadDateOsawariAfterScenario(long id, int level)
		{
			return ReadText(id, "date_osawari_after_{0}".Formats(level));
		}

		#endregion

		#region 位置設定

		public string ReadShortCutInSetting(long id)
		{
			return ReadText(id, "cutin_short");
		}

		public string ReadLargeCutInSetting(long id)
		{
			return ReadText(id, "cutin_large");
		}

		public string ReadBattleResultSetting(long id)
		{
			return ReadText(id, "battle_result");
		}

		/// <summary>
		/// バトルのポーズ位置（無いモンスターもいる）
		/// </summary>
		public Option<string> ReadBattlePoseSetting(long id)
		{
			// The file is checked first, so a monster without a pose file gets None rather than
			// going through ReadEntry.
			if (!FileStorageManager.Instance.Exists(MakePath(id, false, "battle_pose", TextSuffix)))
			{
				return new None<string>();
			}
			return new Some<string>(ReadText(id, "battle_pose"));
		}

		#endregion

		private string ReadText(long id, string name)
		{
			return Encoding.UTF8.GetString(ReadEntry(id, false, name, TextSuffix));
		}

		private string MakePath(long id, bool isNPC, string name, string suffix)
		{
			var kind = isNPC ? DownloadResource.Kind.NPC : DownloadResource.Kind.Monster;
			// For example, name stand with suffix .png gives <directory>/stand_cmp.png, while the
			// zip entry inside is stand.png.
			return ResourceDownloadService.DirectoryPath(kind, id) + "/" + name + CompressSuffix + suffix;
		}

		private byte[] ReadEntry(long id, bool isNPC, string name, string suffix)
		{
			byte[] cmpBytes = FileStorageManager.Instance.LoadBytes(MakePath(id, isNPC, name, suffix));
			Option<byte[]> bytes = ZipUtil.ReadEntry(cmpBytes, name + suffix, ResourceDownloadService.CompressPassword, ReadBufferSize);
			if (!bytes.IsDefined())
			{
				// A zip that lacks an entry with the expected name is reported as an IOException.
				throw new IOException("zip entry not found. ReadEntry: " + name + suffix);
			}
			return bytes.Get();
		}

		private System.Collections.IEnumerator AnSyncRead<T>(Func<T> read, Action<T> callback)
		{
			// Yielding null waits one frame, so the read and the callback run on a later frame,
			// still on the main thread. The read itself is not made asynchronous.
			yield return null;
			callback(read());
		}
	}
}
