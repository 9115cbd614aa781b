/*
 * Loads an area background image for an id and type: the compressed PNG archive is read from that
 * area's download directory, its one PNG entry is extracted with the shared compression password,
 * and the bytes are decoded into a square, repeat-wrapped texture. ReadTexture is the public
 * entry; ReadBytes builds the archive path and the entry name from the same type and image-name
 * pair, ReadEntry unpacks, and ConvertTexture sizes and decodes.
 */
using System.IO;
using UniRx;
using UnityEngine;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Images;
using Selririx.Framework;

namespace Selririx.Moefan.Managers
{
  /// <summary>
  ///  背景画像リソースマネージャー
  /// </summary> 
  public class AreaResourceManager : ApplicationSelririxMonoBehaviour<AreaResourceManager>
  {
    /// <summary>
    /// 背景画像タイプ（通常、ボス）
    /// </summary>
    public enum BackgroundType { Normal, Boss }
    private static readonly int ReadBufferSize = 1 * 1024 * 1024;
    private static readonly float PixcelPerUnit = 108f;
    private static readonly Vector2 Pivot = new Vector2(0.5f, 0.5f);
    private static readonly string CompressImageSuffix = "_cmp.png";
    private static readonly string ImageSuffix = ".png";
    private static readonly TextureFormat TextureFormat = TextureFormat.RGBA32;


    /// <summary>
    /// 背景画像読み込み
    /// </summary>
    public Texture ReadTexture(long id, BackgroundType bgType, string imageName)
    {
      byte[] cmpBytes = ReadBytes(id, bgType, imageName);
      Texture texture = ConvertTexture(cmpBytes);
      return texture;
    }

    private byte[] ReadBytes(long id, BackgroundType bgType, string imageName)
    {
      string dirPath = ResourceDownloadService.DirectoryPath(DownloadResource.Kind.AreaBackground, id);
      // Entry names take the form type_name: Boss with "sky" opens "Boss_sky_cmp.png" and reads
      // entry "Boss_sky.png", while an empty name leaves just "Boss".
      string entryPath = bgType.ToString() + "_" + imageName;
      if (imageName == string.Empty)
      {
        entryPath = bgType.ToString();
      }
      byte[] cmpBytes = FileStorageManager.Instance.LoadBytes(dirPath + "/" + entryPath + CompressImageSuffix);
      return ReadEntry(cmpBytes, entryPath + ImageSuffix);
    }

    private Texture ConvertTexture(byte[] bytes)
    {
      PNG png = PNGUtil.parse(bytes);
      PNG.HeaderInfo header = png.Header;
      int nearW = GetNearPotSize(header.Width);
      int nearH = GetNearPotSize(header.Height);
      // The texture is square, sized by the larger of the two rounded sides: a 480x270 header
      // gives 256 and 256, so 256x256.
      int size = nearW > nearH ? nearW : nearH;
      Texture2D texture = new Texture2D(size, size, TextureFormat, false);
      texture.wrapMode = TextureWrapMode.Repeat;
      texture.LoadImage(bytes);
      // No mipmaps are built, and true for the second argument drops the CPU-side pixel copy, so
      // the texture can no longer be read or edited from script.
      texture.Apply(false, true);
      return texture;
    }
    /// <summary>
    /// 該当するサイズ以下のPOTサイズを返す
    /// <param name="size">480</param>
    /// <returns>256</returns>
    /// </summary>
    private int GetNearPotSize(int size)
    {
      // Rounds down to a power of two within 2..1024: any size of 1024 or more gives 1024, and
      // anything below 4, zero or negatives included, gives 2.
      if (size >= 1024) return 1024;
      else if (size >= 512) return 512;
      else if (size >= 256) return 256;
      else if (size >= 128) return 128;
      else if (size >= 64) return 64;
      else if (size >= 32) return 32;
      else if (size >= 16) return 16;
      else if (size >= 8) return 8;
      else if (size >= 4) return 4;
      else return 2;
    }

    private byte[] ReadEntry(byte[] cmpBytes, string entryName)
    {
      Option<byte[]> bytes = ZipUtil.ReadEntry(cmpBytes, entryName, ResourceDownloadService.CompressPassword, ReadBufferSize);
      // A missing entry is an error rather than a null result, so callers get an IOException
      // instead of an empty texture.
      if (!bytes.IsDefined())
      {
        throw new IOException("zip entry not found. ReadSound: " + entryName);
      }
      return bytes.Get();
    }
  }
}
