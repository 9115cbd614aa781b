/*
 * Keeps the app's files in two folders under Application.persistentDataPath: DAT for lasting data
 * and TEMP for scratch files. Every caller's relative path is mapped onto one of them by plain
 * string joining. Bytes are written as given or packed with MsgPack's ObjectPacker. They are read
 * back raw, as an MD5Util digest, or unpacked into an Option that is None when the file is absent.
 * Awake creates both folders, and TEMP is emptied when this object is destroyed and when
 * GameManager leaves a scene.
 */
using Selririx.Moefan.Utils;
using System.IO;
using System.Collections.Generic;
using MsgPack;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
	public class FileStorageManager : Selririx.Framework.ApplicationSelririxMonoBehaviour<FileStorageManager>
	{
		private static readonly string ResourceDirectory = "DAT";
		private static readonly string TempDirectory = "TEMP";

		/// <summary>
		/// Built once when the class is first used, so for a relative path "save/a.bin" MakePath
		/// gives persistentDataPath + "/DAT/save/a.bin".
		/// </summary>
		static public readonly string ResourcePath = Application.persistentDataPath + "/" + ResourceDirectory;

		static private readonly string TempPath = Application.persistentDataPath + "/" + TempDirectory;

		void Awake(){
			// mono対応
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");

			// Both folders must exist before Save or SaveTemp, because File.WriteAllBytes does not
			// create missing parent folders.
			InitializeDirectory ();
		}

		void OnDestroy(){
			DeleteTemp ();
		}

		/// <summary>
		/// ディレクトリの初期化
		/// </summary>
		public void InitializeDirectory(){
			if (!Directory.Exists(ResourcePath)) {
				Directory.CreateDirectory (ResourcePath);
			}
			if (!Directory.Exists(TempPath)) {
				Directory.CreateDirectory (TempPath);
			}
		}

		/// <summary>
		/// Zip解凍して保存
		/// </summary>
		public void UnzipSave(string inputRelativeFilePath, string outputRelativeDirectoryPath, int bufferSize = 1024 * 100){
			// Both paths are taken under DAT, and the default buffer is 102400 bytes (1024 * 100).
			ZipUtil.Decompress(MakePath(inputRelativeFilePath), MakePath(outputRelativeDirectoryPath), bufferSize);
		}

		/// <summary>
		/// 保存
		/// </summary>
		public string Save(string relativePath, byte[] bytes) {
			string path = MakePath (relativePath);
			// Overwrites any existing file; a subfolder named in relativePath must already exist,
			// made with CreateDirectory.
			File.WriteAllBytes(path, bytes);
			return path;
		}

		public string SaveTemp(string relativePath, byte[] bytes) {
			string path = MakeTempPath (relativePath);
			File.WriteAllBytes (path, bytes);
			return path;
		}

		/// <summary>
		/// シリアライズして保存
		/// </summary>
		public string Save<T>(string relativePath, T obj){
			string path = MakePath (relativePath);

			var packer = new ObjectPacker();
			var bytes = packer.Pack(obj);

			File.WriteAllBytes(path, bytes);
			return path;
		}

		public FileInfo LoadFile(string relativePath){
			return new FileInfo (MakePath (relativePath));
		}

		public byte[] LoadBytes(string relativePath){
			return File.ReadAllBytes (MakePath (relativePath));
		}

		public string GetDigest(string relativePath){
			byte[] bytes = LoadBytes (relativePath);
			// The whole file is read into memory before hashing, and a missing file makes
			// ReadAllBytes throw rather than return a digest.
			return MD5Util.digest (bytes);
		}

		/// <summary>
		/// デシリアライズして読み込み
		/// </summary>
		public Option<T> LoadObject<T>(string relativePath){
			string path = MakePath (relativePath);
			// Only a missing file is turned into None; an existing file is read and unpacked as T.
			if (!File.Exists(path)){
				return new None<T> ();
			}

			var packer = new ObjectPacker();
			return new Some<T>(packer.Unpack<T>(File.ReadAllBytes(path)));
		}

		/// <summary>
		/// 削除
		/// </summary>
		public void Delete(string relativePath){
			File.Delete(MakePath(relativePath));
		}

		public void DeleteTemp(){
			if (!Directory.Exists (TempPath)) {
				return;
			}

			//ファイルごと削除
			var files = Directory.GetFiles (TempPath);
			// Only the contents are removed and the TEMP folder itself stays, so SaveTemp keeps
			// working after a clear without another InitializeDirectory.
			foreach (var v in files) {
				File.Delete (v);
			}

			//ディレクトリごと削除
			var directories = Directory.GetDirectories (TempPath);
			foreach (var v in directories) {
				Directory.Delete (v, true);
			}
		}

		/// <summary>
		/// 指定パスのファイルがあるか
		/// </summary>
		public bool Exists(string relativePath){
			return File.Exists (MakePath(relativePath));
		}

		/// <summary>
		/// テンポラリのファイルがあるか
		/// </summary>
		public bool ExistsTemp(string relativePath){
			return File.Exists (MakeTempPath(relativePath));
		}

		/// <summary>
		/// フォルダを作る
		/// </summary>
		public void CreateDirectory(string relativePath){
			Directory.CreateDirectory(MakePath(relativePath));
		}

		/// <summary>
		/// フォルダを削除
		/// </summary>
		public void DeleteDirectory(string relativePath, bool recursive = false){
			if (ExistsDirectory (relativePath)) {
				// With recursive false, Directory.Delete throws on a folder that still holds
				// entries; a missing folder is skipped by the check above.
				Directory.Delete(MakePath(relativePath), recursive);
			}
		}

		/// <summary>
		/// フォルダが存在するか
		/// </summary>
		public bool ExistsDirectory(string relativePath){
			return Directory.Exists (MakePath (relativePath));
		}

		/// <summary>
		/// ディレクトリ下のリストを取ってくる
		/// </summary>
		public List<FileInfo> ListDirectory(string relativePath){
			var list = new List<FileInfo> ();
			if (ExistsDirectory (relativePath)) {
				DirectoryInfo dir = new DirectoryInfo (MakePath (relativePath));
				// Only files directly in the folder are listed, not subfolders or their files; a
				// missing folder gives an empty list.
				FileInfo[] files = dir.GetFiles ();
				list.AddRange (files);
			}
			return list;
		}

		/// <summary>
		/// パスを作る
		/// </summary>
		public string MakePath(string relativePath) {
			// No separators are trimmed or normalised, so the relative path is used exactly as
			// passed.
			return ResourcePath + "/" + relativePath;
		}

		public string MakeTempPath(string relativePath) {
			return TempPath + "/" + relativePath;
		}
	}
}
