/*
 * Applies a downloaded default font to a Text. The font is looked up first in the in-memory store
 * under Key. On a miss, it is read from the first asset of the downloaded Fonts/default.unity3d
 * bundle and saved to memory, so later lookups skip the file. When neither source has a font, the
 * Text keeps its current font.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Views.UI {
	public class DownloadableTextInjector : SelririxMonoBehaviour {
	
		public Text target;
        public static readonly string Key = "Fonts_Default";

		void Awake () {
            // The font is loaded only while the application is playing.
            if (!Application.isPlaying)
            {
				return;
			}

            this.Load();
		}


        public void Load()
        {
            var font = LoadDefaultFont();
            if (font != null)
            {
                this.target.font = font;
            }
        }

        public static Font LoadDefaultFont()
        {
            Option<Font> loaded = Moefan.Managers.MemoryStorageManager.Instance.Load<Font>(Key);
            if (loaded.IsDefined())
            {
                return loaded.Get();
            }
            return LoadDefaultFontFromFile();
        }
  
        public static void DeleteDefaultFontFile()
        {
            // Deletes the whole Fonts directory recursively, not just the bundle. A font already
            // held in the memory store is not cleared here.
            var directory = ResourceDownloadService.RootDirectory + "/Fonts";
            if (Moefan.Managers.FileStorageManager.Instance.ExistsDirectory(directory))
            {
                Moefan.Managers.FileStorageManager.Instance.DeleteDirectory(directory, true);
            }
        }

        public static Font LoadDefaultFontFromFile() 
        {
            var directory = ResourceDownloadService.RootDirectory + "/Fonts";
            var path = directory + "/default.unity3d";
            if (Moefan.Managers.FileStorageManager.Instance.Exists(path))
            {
                // The bundle is opened from the full path built by MakePath, and an empty bundle
                // raises IOException. Unload(false) frees the bundle but keeps the loaded font
                // object alive.
                AssetBundle assetBundle = AssetBundle.CreateFromFile(Moefan.Managers.FileStorageManager.Instance.MakePath(path));
                var assets = assetBundle.LoadAllAssets();
                if (assets.Length == 0)
                {
                    throw new IOException("not found asset bundle");
                }
                var font = (Font)assets[0];
                assetBundle.Unload(false);

                Moefan.Managers.MemoryStorageManager.Instance.Save(DownloadableTextInjector.Key, font);

                return font;
            }
            return null;
        }
	}
}
