/*
 * Loads quest assets: area background prefabs from Resources, and quest scenario JSON text from
 * downloaded, password-protected zip archives. A StoryPlan (quest id plus begin or end) chooses
 * the quest's download directory and a base name such as "begin" or "end_title". The archive path
 * is directory + "/" + base + "_cmp.json", and the entry read from inside it is base + ".json".
 * The existence checks only test for the archive file; the entry inside is looked up only when
 * reading, and ReadEntry throws IOException if it is absent.
 */
using System;
using System.IO;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Services;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Managers
{
	public class QuestResourceManager : ApplicationSelririxMonoBehaviour<QuestResourceManager>
	{
		/// <summary>
		/// Passed to ZipUtil.ReadEntry as its read buffer size: 1024 * 1024 = 1,048,576 bytes.
		/// </summary>
		private readonly int ReadBufferSize = 1024 * 1024;//8kb * 128
		/// <summary>
		/// Suffix of the archive file on disk, so a QuestBegin scenario is stored as
		/// "begin_cmp.json" in the quest directory.
		/// </summary>
		private readonly string CompressScenarioSuffix = "_cmp.json";
		/// <summary>
		/// Suffix of the entry inside the archive, so "begin_cmp.json" must contain "begin.json".
		/// </summary>
		private readonly string ScenarioSuffix = ".json";

		/// <summary>
		/// シナリオの再生計画
		/// </summary>
		public class StoryPlan
		{
			/// <summary>
			/// Selects the quest's directory through ResourceDownloadService.DirectoryPath.
			/// </summary>
			public long questId;
			/// <summary>
			/// Selects the base file name: "begin"/"end" for the scenario and
			/// "begin_title"/"end_title" for the title data.
			/// </summary>
			public Type type;

			public StoryPlan(long questId, Type type)
			{
				this.questId = questId;
				this.type = type;
			}

			public enum Type
			{
				QuestBegin,
				QuestEnd,
			}
		}

		/// <summary>
		/// 背景の読み込み
		/// </summary>
		/// <returns>背景のオブジェクト</returns>
		/// <param name="backgroundImageId">背景のID</param>
		/// <param name="type">背景のタイプ</param>
		public GameObject ReadAreaBackground(long backgroundImageId, string type = "normal")
		{
			// {0:000} zero-pads the id to three digits, so id 5 with type "normal" gives
			// "Prefabs/Area/005/normal", while 1234 gives "Prefabs/Area/1234/normal".
			// Resources.Load returns null when no prefab is at that path.
			return Resources.Load<GameObject>("Prefabs/Area/{0:000}/{1}".Formats(backgroundImageId, type));
		}

		/// <summary>
		/// シナリオをダウンロードデータから読み込んで、jsonテキストを返す。
		/// jsonのパースは行わない。
		/// </summary>
		/// <returns>シナリオの文字列</returns>
		/// <param name="storyPlan">シナリオの再生情報</param>
		public string ReadScenario(StoryPlan storyPlan)
		{
			var fileName = GetScenarioFileName(storyPlan);
			return ReadScenarioBase(storyPlan, fileName);
		}

		/// <summary>
		/// シナリオのタイトル情報(誰の戦闘であるか、シナリオ開始直後の文章)をダウンロードデータから読み込んで、jsonテキストを返す。
		/// jsonのパースは行わない。
		/// </summary>
		/// <returns>シナリオのタイトル情報の文字列</returns>
		/// <param name="storyPlan">シナリオ再生情報</param>
		public string ReadScenarioTitle(StoryPlan storyPlan)
		{   
			var fileName = GetScenarioTitleFileName(storyPlan);
			return ReadScenarioBase(storyPlan, fileName);
		}

		/// <summary>
		/// ダウンロードデータにシナリオファイルが存在するか
		/// </summary>
		/// <param name="storyPlan">シナリオ再生情報</param>
		public bool IsScenarioExist(StoryPlan storyPlan)
		{
			var fileName = GetScenarioFileName(storyPlan);
			return IsScenarioExistBase(storyPlan, fileName);
		}

		/// <summary>
		/// ダウンロードデータにシナリオのタイトル情報が存在するか
		/// </summary>
		/// <param name="storyPlan">シナリオ再生情報</param>
		public bool IsScenarioTitleExist(StoryPlan storyPlan)
		{
			var fileName = GetScenarioTitleFileName(storyPlan);
			return IsScenarioExistBase(storyPlan, fileName);
		}

		/// <summary>
		/// シナリオの再生計画からファイル名を返す
		/// </summary>
		/// <returns></returns>
		/// <param name="storyPlan">シナリオ再生情報</param>
		private string GetScenarioFileName(StoryPlan storyPlan)
		{
			// The default branch only catches values outside the two enum members, such as an
			// integer cast to Type.
			switch (storyPlan.type)
			{
			case StoryPlan.Type.QuestBegin:
				return "begin";
			case StoryPlan.Type.QuestEnd:
				return "end";
			default:
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// シナリオのタイトル情報の再生計画からファイル名を返す
		/// </summary>
		/// <returns></returns>
		/// <param name="storyPlan">シナリオ再生情報</param>
		private string GetScenarioTitleFileName(StoryPlan storyPlan)
		{
			switch (storyPlan.type)
			{
			case StoryPlan.Type.QuestBegin:
				return "begin_title";
			case StoryPlan.Type.QuestEnd:
				return "end_title";
			default:
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// クエストのシナリオの文字列を読み込む。
		/// </summary>
		/// <returns>クラエストのシナリオ文字列</returns>
		/// <param name="storyPlan">クエストのシナリオ再生情報</param>
		/// <param name="fileName">ファイル名</param>
		private string ReadScenarioBase(StoryPlan storyPlan, string fileName)
		{
			// Both reading and the existence check build the same directory from the quest id, so
			// they agree on where the archive lives.
			var directoryName = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.QuestScenario, storyPlan.questId);
			
			//Zipデータ読み込み
			var cmpBytes = FileStorageManager.Instance.LoadBytes(
				directoryName + "/" + fileName + CompressScenarioSuffix);

			//Zip展開
			var bytes = ReadEntry(cmpBytes, fileName + ScenarioSuffix);
			
			// Decodes the extracted entry as UTF-8 and returns it unparsed.
			return System.Text.Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// クエストのシナリオファイルが存在するか
		/// </summary>
		/// <returns>シナリオファイルが存在するか</returns>
		/// <param name="storyPlan">クエストのシナリオ再生情報</param>
		/// <param name="fileName">ファイル名</param>
		private bool IsScenarioExistBase(StoryPlan storyPlan, string fileName)
		{
			var directoryName = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.QuestScenario, storyPlan.questId);

			// Tests only for the archive file, not for the entry inside it.
			return FileStorageManager.
				Instance.
				Exists(directoryName + "/" + fileName + CompressScenarioSuffix);
		}

		/// <summary>
		/// Zipファイルのバイトデータから、指定したエントリーを取り出す
		/// </summary>
		/// <returns>Zip内の指定したエントリーデータのバイト配列</returns>
		/// <param name="entryName">取り出すエントリー名</param>
		private byte[] ReadEntry(byte[] cmpBytes, string entryName)
		{
			// An undefined Option means the archive held no entry with this name, which is turned
			// into an IOException carrying the entry name.
			Option<byte[]> result = null;
			result = 
				ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, ReadBufferSize);
			if (!result.IsDefined()) {
				throw new IOException("zip entry not found. ReadSound: " + entryName);
			}
			
			return result.Get();
		}
		
	}
}
