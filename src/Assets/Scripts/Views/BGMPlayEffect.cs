/*
 * Starts the BGM for bgmKey on Start, unless isBgmOverride is off and the AudioManager reports
 * something already playing.
 */
using System;
using Selririx.Framework;
using UnityEngine;
using Managers = Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views
{
    public class BGMPlayEffect : SelririxMonoBehaviour
    {
        /// <summary>
        /// BGM
        /// </summary>
        public Managers.BGMKey bgmKey;

        /// <summary>
        /// BGMを再生するかどうか(既に再生中のBGMを置き換えるかどうか)を指定
        /// </summary>
        public Boolean isBgmOverride = true;

        // Use this for initialization
        void Start()
        {
            // With the override on, playback is requested regardless of what is playing.
            if (isBgmOverride || !Managers.AudioManager.IsPlaying())
            {
                Managers.AudioManager.PlayForBGMByBGMKey(bgmKey);
            }
            else
            {
                return;
            }
        }
    }
}
