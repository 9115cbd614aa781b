/*
 * Plays a timeline of audio clips from a table, starting each clip once its time in seconds since
 * Start is reached, either as BGM or as sound effects through the AudioManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views
{
    public class AudioPlayEffect : SelririxMonoBehaviour
    {
        public AudioTimelineTable table;
        public Boolean isBgm;
        
        /// <summary>
        /// BGMを再生するかどうか(既に再生中のBGMを置き換えるかどうか)を指定
        /// </summary>
        public Boolean isBgmOverride = true;

        // Use this for initialization
        IEnumerator Start()
        {
            int currentIndex = 0;
            float currentSecond = 0;
            // maxSecond ends as the last pair's key, which the loop treats as the end time.
            float maxSecond = 0;
            
            var list = table.GetList();
            list.ForEach(f =>
                         {
                             maxSecond = f.Key;
                         });
            
            while (currentSecond <= maxSecond)
            {
                currentSecond += Time.deltaTime;

                // At most one clip starts per frame, taken in list order: with keys 0, 1.5 and 3,
                // clips start on the first frames at or past those seconds, and the loop ends once
                // time passes 3.
                if (currentIndex < list.Count)
                {
                    AudioTimelinePair currentAudio = list[currentIndex];
                    if (currentSecond >= currentAudio.Key)
                    {
                        if (isBgm)
                        {
                            if (isBgmOverride || !Managers.AudioManager.IsPlaying())
                            {
                                Managers.AudioManager.PlayForBGM(currentAudio.Value);
                            }
                        }
                        else
                        {
                            Managers.AudioManager.PlayForSE(currentAudio.Value);
                        }
                        currentIndex++;
                    }
                }

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
