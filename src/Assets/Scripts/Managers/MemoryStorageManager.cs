/*
 * Keeps values in an in-memory Hashtable under the StorageKey strings, so one scene can Save data
 * and a later scene can Load or PopLoad it. Values are stored as object and cast back to the
 * requested type on load. Save, PopLoad, Delete and Clear lock the table.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// シーンを跨いでデータを受け渡すためのメモリ上の格納場所
	/// アプリ起動中は破棄されない（ファイルには保存しない）
	/// </summary>
	public class MemoryStorageManager : ApplicationSelririxMonoBehaviour<MemoryStorageManager>
	{
		/// <summary>
		/// 格納キー
		/// </summary>
		public static class StorageKey
		{
			public static readonly string TitleCallVoiceId = "Title.TitleCallVoiceId";
			public static readonly string QuestTransaction = "QuestTransaction";
			public static readonly string QuestFinishResult = "BattleResult.QuestFinishResult";
			public static readonly string SelectedArea = "QuestTop.SelectedArea";
			public static readonly string SelectedQuest = "QuestTop.SelectedQuest";
			public static readonly string StoryPlan = "StoryPlan";
			public static readonly string StoryPlanNextScene = "BattleStory.StoryPlanNextScene";
			public static readonly string HomeGreetingUserMonsterIdFromResult = "Home.HomeGreetingUserMonsterIdFromResult";
			public static readonly string HelpCategory = "Help.HelpCategory";
			public static readonly string IsReadNotice = "Notice.IsReadNotice";
			public static readonly string UsableMoneyLimitation = "Payment.UsableMoneyLimitation";
			public static readonly string WebViewLoadingSceneArgs = "WebView.WebViewLoadingSceneArgs";
		}

		Hashtable hash = new Hashtable ();

		/// <summary>
		/// データを保存する
		/// </summary>
		public void Save<T> (string key, T value)
		{
			lock (this.hash)
			{
				this.hash [key] = value;
			}
		}

		/// <summary>
		/// データを取得する
		/// </summary>
		public Option<T> Load<T> (string key)
		{
			// A Hashtable indexer gives null for a missing key, so a missing key and a stored null
			// both come back as None. A stored value of another type throws InvalidCastException
			// on the cast.
			object value = this.hash [key];

			if (value == null) {
				return new None<T> ();
			}

			return new Some<T>((T)value);
		}

		/// <summary>
		/// データを取得して削除する
		/// </summary>
		public Option<T> PopLoad<T> (string key)
		{
			Option<T> result;
			lock (this.hash)
			{
				// Load and Delete run under one lock, so no other locked caller can change the key
				// between the read and the removal. C# locks are reentrant, so the inner lock in
				// Delete does not deadlock.
				result = this.Load<T>(key);
				this.Delete(key);
			}
			return result;
		}

		/// <summary>
		/// データを削除する
		/// </summary>
		public void Delete (string key)
		{
			lock (this.hash)
			{
				this.hash.Remove (key);
			}
		}

		/// <summary>
		/// 全データを削除する
		/// </summary>
		public void Clear ()
		{
			lock (this.hash)
			{
				this.hash.Clear ();
			}
		}
	}
}
