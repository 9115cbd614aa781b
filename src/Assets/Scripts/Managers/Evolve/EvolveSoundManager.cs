using System.Collections.Generic;
using UnityEngine;
using Selririx.Framework;

namespace Selririx.Moefan.Managers.Evolve
{
	public class EvolveSoundManager : Selririx.Framework.SelririxMonoBehaviour
	{
		/** 素材投入時のSE */
		public AudioSource materialIn;
		/** カットインのSE1 */
		public AudioSource cutIn;
		/** カットインのSE2 */
		public AudioSource cutIn2;
		/** カットインのSE3 */
		public AudioSource cutIn3;
		/** 進化くん登場SE */
		public AudioSource showUp;
		/** しゃべるくんのvoice１つ目 */
		public AudioSource voice;

		/** カットイン音の鳴らした回数 */
		private int cutInSoundPlayCount;

		private List<AudioSource> cutInSounds = new List<AudioSource>();

		// Use this for initialization
		void Awake () {
		}

		// Use this for initialization
		void Start () {
			cutInSoundPlayCount = 0;

			// Insertion order here is the order PlayCutInSounds plays them in.
			cutInSounds.Add(cutIn);
			cutInSounds.Add(cutIn2);
			cutInSounds.Add(cutIn3);
		}

		// Update is called once per frame
		void Update ()
		{

		}

		/** カットインの音を鳴らす */
		public void PlayCutInSounds()
		{
			// Plays cutIn, cutIn2, cutIn3 in turn, then wraps back to cutIn. Calling before Start
			// would index an empty list.
			cutInSounds[cutInSoundPlayCount].Play();
			cutInSoundPlayCount++;

			// 鳴らす個数超えた場合はリセット
			if (cutInSoundPlayCount >= cutInSounds.Count)
			{
				cutInSoundPlayCount = 0;
			}
		}
	}
}
