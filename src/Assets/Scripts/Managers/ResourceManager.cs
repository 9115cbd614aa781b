using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Data.Dao;
using JsonFx.Json;

namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// Load系メソッドはリソース中のデータ取得やDLに使用
	/// </summary>
	public class ResourceManager : ApplicationSelririxMonoBehaviour<ResourceManager>
	{
		void Awake ()
		{

		}
		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update ()
		{
		}

		/// <summary>
		/// ゲーム中で使用するリソースの読み込み
		/// </summary>
		public T Load<T> (string path) where T : UnityEngine.Object {
			return LoadCore<T> (path);
		}

		/// <summary>
		/// リソースファイルからのデータ読み込みコア処理
		/// </summary>
		/// <returns>読み込んだデータ</returns>
		/// <param name="path">リソースパス</param>
		public T LoadCore<T>(string path) where T:UnityEngine.Object {
			// Resources.Load returns null for a missing path or a wrong type. Load and LoadCore
			// throw in that case.
			var result = Resources.Load<T>(path);
			if (result==null) {
				throw new MissingReferenceException("Resource Not Found: " + path);
			}
			return result;
		}

		/// <summary>
		/// Exists performs a full load just to test for the asset. It returns false where LoadCore
		/// would throw.
		/// </summary>
		public bool Exists<T>(string path) where T:UnityEngine.Object {
			var resource = Resources.Load<T>(path);
			if (resource == null) {
				return false;
			} else {
				return true;
			}
		}
	}
}
