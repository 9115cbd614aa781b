/*
 * Resolves story sound requests to audio clips through AudioResourceManager. SE names arrive as
 * strings and are converted to SEKey first; BGM keys are passed straight through.
 */
using System;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Services;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Managers
{
	public class StoryResourceManager : SingletonSelririxMonoBehaviour<StoryResourceManager>
	{
		/// <summary>
		/// SEの取得
		/// </summary>
		/// <returns>The se.</returns>
		/// <param name="name">SEの名前</param>
		public AudioClip ReadSE(string name)
		{
			// The string name must parse to an SEKey member before the lookup can proceed.
			var type = Enum<SEKey>.Parse(name, true);
			return AudioResourceManager.Instance.ReadSE(type);
		}

		/// <summary>
		/// BGMの取得
		/// </summary>
		/// <returns>The BGM.</returns>
		/// <param name="type">BGMの種類</param>
		public AudioClip ReadBgm(BGMResourceKey type)
		{
			return AudioResourceManager.Instance.ReadBGM(type);
		}
	}
}
