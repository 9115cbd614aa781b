/*
 * Loads tutorial data by reading a TextAsset under the Jsons/Tutorial/ resource folder through
 * ResourceManager and deserializing its text with JsonFx. LoadStory is that load typed to Story.
 */
using UnityEngine;

using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Data;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;

namespace Selririx.Moefan.Managers
{
	public class TutorialResourceManager : ApplicationSelririxMonoBehaviour<TutorialResourceManager>
	{
		public Story LoadStory(string path)
		{
			return LoadFromJson<Story>(path);
		}

		public T LoadFromJson<T>(string jsonRelativePath)
		{ // relativePathより 相対パス＋file名内から情報取得
				TextAsset jsonasset = ResourceManager.Instance.Load<TextAsset>("Jsons/Tutorial/" + jsonRelativePath);
			return JsonReader.Deserialize<T>(jsonasset.ToString());
		}
	}
}
