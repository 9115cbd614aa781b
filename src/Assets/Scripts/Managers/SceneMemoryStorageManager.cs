/*
 * Keeps per-scene data in a Hashtable created in Awake, storing values as object and casting them
 * back to T on Load. A missing key and a stored null both come back as None. Save, Delete, Clear
 * and PopLoad take the table's lock.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// SceneごとのManagerインスタンスではデータが破棄されてしまうのでデータを格納する
    /// 参照もしやすいようにSceneごとにインスタンスを作ることとし、ここで限定的なデータ操作を行う
    /// </summary>
	public class SceneMemoryStorageManager : SceneSelririxMonoBehaviour<SceneMemoryStorageManager>
    {
		Hashtable hash;

		void Awake()
		{
			this.hash = new Hashtable ();
		}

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
			// The Hashtable indexer yields null for a key that is not present, which leads to None
			// below.
			object value = this.hash [key];

			if (value == null) {
				return new None<T> ();
            }

            // The cast throws InvalidCastException if the stored value is not a T.
            return new Some<T>((T)value);
		}

		public Option<T> PopLoad<T>(string key)
        {
            Option<T> result;
			lock (this.hash)
			{
                // Load and Delete run under one lock, so other locked calls cannot slip between
                // the read and the removal.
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

		public bool Exists(string key) {
			return this.hash.Contains (key);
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
