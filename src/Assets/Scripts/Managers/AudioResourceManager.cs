/*
 * Loads sound clips by key, either from bundled resources for a few fixed ids or from downloaded,
 * password-zipped AssetBundles. Each read builds a file name from the key's integer value, and
 * ReadSound checks a scene-memory cache, then an extracted temp file, then the downloaded archive,
 * extracting it to temp on first use so later reads skip unzipping. Loaded clips are stored back
 * into the scene-memory cache.
 */
using System.IO;
using UniRx;
using UnityEngine;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Framework;

namespace Selririx.Moefan.Managers
{
  /// <summary>
  ///  音リソースマネージャー
  /// </summary> 
  public class AudioResourceManager : ApplicationSelririxMonoBehaviour<AudioResourceManager>
  {
    private static readonly int ReadBufferSize = 1 * 1024 * 1024;

    // ローカルから取得する場合のパス
    private static readonly string LocalRootPath = "Sounds/Common/";
    private static readonly string BGMLocalPath = LocalRootPath + "BGM/";
    private static readonly string SELocalPath = LocalRootPath + "SE/";
    private static readonly string MELocalPath = LocalRootPath + "ME/";

    // ダウンロードした場合取得先のパス
    private static readonly string BGMDownloadedPath = "bgm/";
    private static readonly string SEDownloadedPath = "se/";
    private static readonly string MEDownloadedPath = "me/";

    /// <summary>
    /// サウンドの接尾辞
    /// （接尾辞）_cmp.unity3d
    /// </summary>
    private static readonly string CompressSoundSuffix = "_cmp.unity3d";

    /// <summary>
    /// サウンドの接尾辞
    /// </summary>
    private static readonly string SoundSuffix = ".unity3d";
    
    /// <summary>
		/// BGM音源を読み込む（イントロ + ループ曲）
		/// </summary>
    public Tuple<AudioClip, AudioClip> ReadBGM(BGMResourceKey item1, BGMResourceKey item2)
		{
      return new Tuple<AudioClip, AudioClip>(ReadBGM(item1), ReadBGM(item2));
		}

    /// <summary>
    /// BGM音源を読み込む（1曲）
    /// </summary> 
    public AudioClip ReadBGM(BGMResourceKey bgmKey)
		{
			// Intro keys are recognised by an enum name ending in _intro, in any case.
			var isIntro = bgmKey.ToString().ToLower().EndsWith("_intro");
			return ReadBGM(bgmKey, isIntro);
    }

    /// <summary>
		/// BGM音源を読み込む
		/// </summary>
    public AudioClip ReadBGM(BGMResourceKey bgmKey, bool isIntro)
    {
      var bgmId = (int)bgmKey;
      // Loop keys are numbered 10000 above their track, so key 10003 and intro key 3 both give id
      // 3: "MON_bgm03_loop" and "MON_bgm03_intro".
      var id = isIntro ? bgmId : bgmId - 10000;
      var name = "bgm";
      var intro = isIntro ? "intro" : "loop";
      var filename = "MON_{0}{1:00}_{2}".Formats(name, id, intro);

      Debug.Log("Read BGM:::{0}".Formats(filename));

      // Track 1 loads from bundled resources under Sounds/Common/BGM/ with its name not
      // lowercased; other tracks read from downloads in lowercase.
      if (id == 1)
      {
				return ResourceManager.Instance.Load<AudioClip>("{0}{1}".Formats(BGMLocalPath, filename));
      }
      return ReadSound(BGMDownloadedPath, filename.ToLower());
    }

    /// <summary>
		/// ME音源を読み込む
		/// </summary>
		public AudioClip ReadME(MEKey mekey)
		{
      // Key value 4 gives "mon_me4_fix" after lowercasing, with no zero padding.
      var filename = "MON_ME{0}_fix".Formats((int)mekey);
			return ReadSound(MEDownloadedPath, filename.ToLower());
		}

    /// <summary>
		/// SE音源を読み込む
		/// </summary>
    public AudioClip ReadSE(SEKey sekey)
    {
			var seId = (int)sekey;
			var filename = "se_mon{0:000}".Formats((int)sekey);
			// SE ids 1, 2, 3 and 5 are bundled; others, e.g. 7 as "se_mon007", come from
			// downloads.
			if (seId == 1 || seId == 2 || seId == 3 || seId == 5)
			{
				return ResourceManager.Instance.Load<AudioClip>("{0}se_mon{1:000}".Formats(SELocalPath, (int)sekey));
			}
			return ReadSound(SEDownloadedPath, filename.ToLower());
    }

    /// <summary>
		/// 指定したパスからサウンドファイルを読み込む
		/// </summary>
    private AudioClip ReadSound(string rootPath, string filename)
    {
			// The cache key flattens slashes: "bgm/" plus "mon_bgm03_loop" gives
			// "bgm_mon_bgm03_loop".
			string sceneMemoryPath = (rootPath + filename).Replace("/", "_");
			var soundOpt = SceneMemoryStorageManager.Instance.Load<AudioClip>(sceneMemoryPath);
			if (soundOpt.IsDefined())
			{
				return soundOpt.Get();
			}

			// 格納場所
			string path = ResourceDownloadService.CategoryDirectoryPath(DownloadResource.Kind.SystemSound);
			string gigaReplayFilename = (path + "/" + rootPath + filename + SoundSuffix).Replace("/", "_");
			// 格納場所
      string soundFicePath = FileStorageManager.Instance.MakeTempPath(gigaReplayFilename);

      // The archive is unzipped only when no extracted temp copy exists; a missing archive yields
      // null, which callers log as not found.
      if (!FileStorageManager.Instance.ExistsTemp(gigaReplayFilename))
      {
        string cmpPath = path + "/" + rootPath + filename + CompressSoundSuffix;
        if (FileStorageManager.Instance.Exists(cmpPath))
        {
          byte[] cmpBytes = FileStorageManager.Instance.LoadBytes(path + "/" + rootPath + filename + CompressSoundSuffix);
          byte[] bytes = this.ReadEntry(cmpBytes, filename + SoundSuffix);
          FileStorageManager.Instance.SaveTemp(gigaReplayFilename, bytes);
        }
        else
        {
          return null;
        }
      }

			//AssetBundle生成処理
			AssetBundle assetBundle = AssetBundle.CreateFromFile(soundFicePath);
			Object[] cutInAssets = assetBundle.LoadAllAssets();

			if (cutInAssets.Length == 0)
			{
				throw new IOException("not found asset bundle" + filename);
			}

			// Only the first asset in the bundle is used, and it must be an AudioClip or the cast
			// throws.
			AudioClip soundAssetData = (AudioClip)cutInAssets[0];
			// Unloading with false frees the bundle but keeps the loaded clip usable.
			assetBundle.Unload(false);

      SceneMemoryStorageManager.Instance.Save(sceneMemoryPath, soundAssetData);
      return soundAssetData;
    }

    private byte[] ReadEntry(byte[] cmpBytes, string entryName)
    {
      Option<byte[]> bytes = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, ReadBufferSize);
      if (!bytes.IsDefined())
      {
        throw new IOException("zip entry not found. ReadSound: " + entryName);
      }
      return bytes.Get();
    }
  }
}
