/*
 * Plays all game audio through one singleton that owns six AudioSources: two alternating BGM
 * sources, an intro source, a one-shot SE source, a looped SE source and a voice source. The
 * static methods reach them through Instance, so Awake must have run before any call. BGM changes
 * cross-fade: stopping with fade swaps mainSource to the other BGM source and fades the old one
 * out in a coroutine while the new clip starts at once. Volumes come from the current game config
 * when a sound starts and can be changed later through the SetVolume methods.
 */
using Selririx.Framework;
using JsonFx.Json;
using Selririx.Moefan.Utils.Extensions;
using System.Collections;
using UniRx;
using UnityEngine;


namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// サウンド管理
	/// </summary>
	public class AudioManager : ApplicationSelririxMonoBehaviour<AudioManager>
	{
		/// <summary>
		/// シーン跨ぎや、イントロ対応でスピーカーを使い分ける
     /// Pauseは無し。
		/// </summary>
		private AudioSource mainSource;
		/// <summary>
		/// Plays a non-looping intro while mainSource waits, scheduled, to start the loop part.
		/// </summary>
		private AudioSource introSource;
		/// <summary>
		/// source1 and source2 take turns as mainSource, so a fading track and a new track can
		/// sound together.
		/// </summary>
		private AudioSource source1;
		private AudioSource source2;
		private AudioSource seSource;
		private AudioSource voiceSource;
		/// <summary>
		/// Holds the single looping sound effect; starting another replaces it.
		/// </summary>
		private AudioSource loopedSeBuffer;
    /// <summary>
    /// Running fade-out of the old BGM source, kept so that a new fade can cancel it first.
    /// </summary>
    private static Coroutine beforeFadeOutcoroutine = null;
    /// <summary>
    /// Running fade-out of the looped SE, cancelled when a new looped SE starts so that it cannot
    /// lower or stop the new clip.
    /// </summary>
    private static Coroutine loopedSeFadeCoroutine = null;

    //音楽音量調整値。1.0f = 100％
    private static readonly float BGMVolumeAdjust = 1.0f;

		/// <summary>
		/// シーンの最初に呼ぶ
		/// </summary>
		void Awake()
		{
			this.source1 = this.gameObject.AddComponent<AudioSource>();
			source1.playOnAwake = false;
			this.source2 = this.gameObject.AddComponent<AudioSource>();
			source2.playOnAwake = false;
			this.voiceSource = this.gameObject.AddComponent<AudioSource>();
			voiceSource.playOnAwake = false;
			this.seSource = this.gameObject.AddComponent<AudioSource>();
			seSource.playOnAwake = false;
			this.loopedSeBuffer = this.gameObject.AddComponent<AudioSource>();
			loopedSeBuffer.playOnAwake = false;
			this.introSource = this.gameObject.AddComponent<AudioSource>();
			introSource.playOnAwake = false;

			// BGM starts on source1; Stop(true) later switches between the two.
			this.mainSource = this.source1;
			var listener = this.GetComponent<AudioListener>();
			// Adds a listener only if this object lacks one, so repeated setup never stacks a
			// second listener here.
			if (listener == null)
			{
				this.gameObject.AddComponent<AudioListener>();
			}
		}

		/// <summary>
		/// BGMの再生
		/// </summary>
    public static void PlayForBGM(AudioClip audio)
		{
			Play(audio);
		}

		/// <summary>
		/// ジングルの再生
		/// 止める為に、StopをBGMのタイミングで呼ぶ
		/// </summary>
    public static void PlayForJingle(AudioClip audio)
		{
			Play(audio, false);
		}

		private static void Play(AudioClip audio, bool isLoop = true)
		{
			//止める
      Stop(true);

			// Stop(true) has already run, so the old track fades even when the new clip is null,
			// leaving no BGM playing.
			if (audio == null)
			{
				Debug.Log("audio not found.");
				return;
			}
      // Volume is read from the config only at start; later changes reach this source through
      // SetVolumeBGM.
      Instance.mainSource.volume = GameConfigManager.Instance.CurrentGameConfig.VolumeBGM * BGMVolumeAdjust;
			Instance.mainSource.clip = audio;
			Instance.mainSource.loop = isLoop;
			Instance.mainSource.Play();
		}

		/// <summary>
		/// BGMの再生（BGMK）
		/// </summary>
		public static void PlayForBGMByBGMId(int bgmId)
		{
			// An id with no matching case below plays nothing and leaves the current BGM
			// untouched.
			BGMKey key = (BGMKey)bgmId;
			PlayForBGMByBGMKey(key);
		}

		/// <summary>
		/// BGMの再生（BGMK）
		/// </summary>
		public static void PlayForBGMByBGMKey(BGMKey bgmKey)
		{
			// Keys with intro and loop parts go through PlayForBGMWithIntro; single-file keys loop
			// one clip through PlayForBGM.
			switch (bgmKey)
			{
			// タイトル
			case BGMKey.Title:
				var title = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.Title_Intro, BGMResourceKey.Title_Loop);
				PlayForBGMWithIntro(title.Item1, title.Item2);
				break;
			// ホーム
			case BGMKey.Home:
				var home = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.Home);
				PlayForBGM(home);
				break;
			// バトル
			case BGMKey.BattleMob1:
				var battleMob1 = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.BattleMob1_Intro, BGMResourceKey.BattleMob1_Loop);
				PlayForBGMWithIntro(battleMob1.Item1, battleMob1.Item2);
				break;
			case BGMKey.BattleMob2:
				var battleMob2 = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.BattleMob2_Intro, BGMResourceKey.BattleMob2_Loop);
				PlayForBGMWithIntro(battleMob2.Item1, battleMob2.Item2);
				break;
			case BGMKey.BattleBoss1:
				var battleBoss1 = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.BattleBoss1_Intro, BGMResourceKey.BattleBoss1_Loop);
				PlayForBGMWithIntro(battleBoss1.Item1, battleBoss1.Item2);
				break;
			case BGMKey.BattleBoss2:
				var battleBoss2 = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.BattleBoss2_Intro, BGMResourceKey.BattleBoss2_Loop);
				PlayForBGMWithIntro(battleBoss2.Item1, battleBoss2.Item2);
				break;
			case BGMKey.Date:
				var date = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.Date);
				PlayForBGM(date);
				break;
			case BGMKey.Osawari:
				var osawari = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.Osawari);
				PlayForBGM(osawari);
				break;
			case BGMKey.BattleStory:
				var story = AudioResourceManager.Instance.ReadBGM(BGMResourceKey.BattleStory);
				PlayForBGM(story);
				break;
			}
		}

		/// <summary>
		/// 序盤 -> ループBGM
		/// </summary>
    public static void PlayForBGMWithIntro(AudioClip intro, AudioClip mainBGM)
		{
			// 止める
			Stop(true);
			
			// Both parts are needed; if either is null nothing new plays, after the old BGM has
			// already begun fading.
			if (intro == null || mainBGM == null)
			{
				Debug.Log("audio not found.");
				return;
			}
			// 序盤
			var volume = GameConfigManager.Instance.CurrentGameConfig.VolumeBGM * BGMVolumeAdjust;
			Instance.introSource.volume = volume;
			Instance.introSource.clip = intro;
			Instance.introSource.loop = false;
			Instance.introSource.Play();

			// ループ
			Instance.mainSource.volume = volume;
			Instance.mainSource.clip = mainBGM;
			Instance.mainSource.loop = true;
			// Delaying by the intro's length starts the loop as the intro ends, e.g. a 12.5 s
			// intro starts the loop 12.5 s after this call.
			Instance.mainSource.PlayDelayed(intro.length);
		}

		/// <summary>
		/// Loop SEの再生
		/// 再生中にStopする
		/// </summary>
    public static void PlayForLoopSE(AudioClip audio)
		{
			// 止める
			StopLoopedSE();
			// StopLoopedSE above stops without fading, but an earlier fade would keep lowering
			// this same source and then stop it, so it is cancelled before the new clip starts.
			if (loopedSeFadeCoroutine != null)
			{
				Instance.StopCoroutine(loopedSeFadeCoroutine);
				loopedSeFadeCoroutine = null;
			}

			if (audio == null)
			{
				Debug.Log("audio not found.");
				return;
			}
      float volume = GameConfigManager.Instance.CurrentGameConfig.VolumeSE;
      Instance.loopedSeBuffer.volume = volume;
      Instance.loopedSeBuffer.clip = audio;
      Instance.loopedSeBuffer.loop = true;
      Instance.loopedSeBuffer.Play();
		}

		public static void PlayForSE(SEKey sekey)
		{
			// A key with no clip is logged and skipped rather than thrown.
			var audio = AudioResourceManager.Instance.ReadSE(sekey);
			if (audio != null)
			{
				AudioManager.PlayForSE(audio);
			}
			else
			{
				Debug.Log(("SE[{0}] not found.").Formats(sekey.ToString()));
			}
		}
        /// <summary>
        /// SEの再生
        /// </summary>
        public static void PlayForSE(AudioClip audio)
        {
            PlayForSE(audio, GameConfigManager.Instance.CurrentGameConfig.VolumeSE);
        }

        /// <summary>
        /// SEの再生、ボリュームの指定
        /// </summary>
        public static void PlayForSE(AudioClip audio, float volume)
        {
            if (audio == null)
            {
                Debug.Log("audio not found.");
                return;
            }
			// PlayOneShot lets effects overlap on the one source, whereas voice and BGM replace
			// their clip.
			Instance.seSource.PlayOneShot(audio, volume);
        }

		/// <summary>
		/// Voiceの再生
		/// </summary>
		public static void PlayForVoice(AudioClip audio)
		{
			PlayForVoice(audio, GameConfigManager.Instance.CurrentGameConfig.VolumeVoice);
		}

		/// <summary>
		/// Voiceの再生、ボリュームの指定
		/// </summary>
    public static void PlayForVoice(AudioClip audio, float volume)
		{
			// 止める
      StopVoice();

			if (audio == null)
			{
				Debug.Log("audio not found.");
				return;
			}
			// One voice plays at a time, since the previous one was stopped first.
			Instance.voiceSource.volume = volume;
			Instance.voiceSource.clip = audio;
			Instance.voiceSource.loop = false;
			Instance.voiceSource.Play();
		}

    /// <summary>
    /// BGMが再生中かどうか
    /// </summary>
    public static bool IsPlaying()
    {
      // The intro counts as BGM, so this is true while an intro plays before its loop.
      if (Instance.introSource.isPlaying)
      {
        return true;
      }
      return Instance.mainSource.isPlaying;
    }
    public static bool IsVoicePlaying()
    {
      return Instance.voiceSource.isPlaying;
    }
    public static bool IsPlayingLoopedSE()
    {
      return Instance.loopedSeBuffer.isPlaying;
    }

    /// <summary>
    /// 停止
    /// </summary>
    public static void StopLoopedSE(bool fade = false)
    {
      // A source that is not playing is left alone, so no fade starts for silence.
      if (Instance.loopedSeBuffer.isPlaying)
      {
        if (fade)
        {
          if (loopedSeFadeCoroutine != null)
          {
            Instance.StopCoroutine(loopedSeFadeCoroutine);
          }
          loopedSeFadeCoroutine = Instance.StartCoroutine(Instance.FadeOut(Instance.loopedSeBuffer));
        }
        else
        {
          Instance.loopedSeBuffer.Stop();
        }
      }
    }
    public static void StopVoice()
    {
      if (Instance.voiceSource.isPlaying)
      {
        Instance.voiceSource.Stop();
      }
      
    }
    public static void Stop()
    {
      Stop(false);
    }
    /// <summary>
    /// BGMの停止
    /// </summary>
    public static void Stop(bool fade)
    {
      // The intro stops at once even with fade; only the main track fades.
      if (Instance.introSource.isPlaying)
      {
        Instance.introSource.Stop();
      }

      if (Instance.mainSource.isPlaying)
      {
        if (fade)
        {
          // mainSource moves to the other BGM source before the old one fades, so the next Play
          // gets the other source while the fade goes on; e.g. with source1 playing, mainSource
          // becomes source2 and source1 fades.
          if (Instance.mainSource == Instance.source1)
          {
            Instance.mainSource = Instance.source2;

            // Only one BGM fade runs at a time; one still going is cancelled, leaving its source
            // at the volume it had reached until Play next sets it.
            if (beforeFadeOutcoroutine != null)
            {
              Instance.StopCoroutine(beforeFadeOutcoroutine);
            }

            beforeFadeOutcoroutine = Instance.StartCoroutine(Instance.FadeOut(Instance.source1));
          }
          else
          {
            // Source2の曲を徐々にフェードアウトします
            Instance.mainSource = Instance.source1;

            if( beforeFadeOutcoroutine != null )
            {
              Instance.StopCoroutine(beforeFadeOutcoroutine);
            }

            beforeFadeOutcoroutine = Instance.StartCoroutine(Instance.FadeOut(Instance.source2));
          }
        }
        else
        {
          // Without fade the track stops and mainSource keeps pointing at the same source.
          Instance.mainSource.Stop();
        }
      }
      
    }

    /// <summary>
    /// 一定時間で音量を下げて、フェードアウトします
    /// </summary>
    private IEnumerator FadeOut(AudioSource s)
    {
      float fadeOutSeconds = 1.0f;
      float originVolume = s.volume;
      float totalVolume = s.volume;
      float currentVolme = s.volume;

      // A source already at volume 0 skips the loop and stops at once.
      while (currentVolme > 0f)
      {
        // Each frame removes the share of the starting volume that the frame's time is of one
        // second, so any start level reaches zero in about a second; from 0.8 with 0.016 s frames
        // that is 0.0128 per frame over about 63 frames.
        float currentFadeVolume = totalVolume * (TimeManager.Instance.DeltaTime / fadeOutSeconds);
        currentVolme -= currentFadeVolume;
        s.volume = currentVolme;

        yield return new WaitForEndOfFrame();
      }

      // The starting volume is put back after stopping, so the source plays at its old level when
      // reused.
      s.Stop();
      s.volume = originVolume;
    }

    /// <summary>
    /// BGM音量変更
    /// </summary>
    public static void SetVolumeBGM(float volume)
    {
      SetVolume(AudioSourceType.BGM, volume);
    }

    /// <summary>
    /// SE音量変更
    /// </summary>
    public static void SetVolumeSE(float volume)
    {
			SetVolume(AudioSourceType.SE, volume);
    }

    /// <summary>
    /// Voice音量変更
    /// </summary>
    public static void SetVolumeVoice(float volume)
    {
			SetVolume(AudioSourceType.Voice, volume);
    }

    /// <summary>
    /// 音量変更
    /// </summary>
    static void SetVolume(AudioSourceType type, float volume)
    {
      switch(type)
      {
        case AudioSourceType.BGM:
          // Both BGM sources are set besides mainSource, so whichever becomes main next already
          // has the new level; a source mid-fade is overwritten by the fade on its next frame.
          Instance.introSource.volume = volume;
          Instance.mainSource.volume = volume;
          Instance.source1.volume = volume;
          Instance.source2.volume = volume;
          break;
        case AudioSourceType.SE:
          // The looped SE and one-shot SE sources change together; voice has its own setter.
          Instance.loopedSeBuffer.volume = volume;
					Instance.seSource.volume = volume;
					break;
				case AudioSourceType.Voice:
					Instance.voiceSource.volume = volume;
					break;
      }

    }


	}
}
