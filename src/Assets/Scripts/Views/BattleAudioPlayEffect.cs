/*
 * Walks the serialized timeline and plays each entry's critical or normal sound once the elapsed
 * time reaches its key; the caller runs StartEffect as a coroutine and chooses the variant with
 * isCritical.
 */
using UnityEngine;
using System.Collections;
using Selririx.Moefan.Managers;
using System.Collections.Generic;
using Selririx.Framework;

namespace Selririx.Moefan.Views
{
    public class BattleAudioPlayEffect : SelririxMonoBehaviour
    {
        public BattleAudioTimelineTable table;
        public IEnumerator StartEffect(bool isCritical)
        {
            int currentIndex = 0;
            float currentSecond = 0.0f;
            float maxSecond = 0.0f;

            List<BattleAudioTimelinePair> list = this.table.GetList();
            // Leaves maxSecond at the key of the last list entry, so with keys 0.1 and 0.5 the
            // loop runs until more than 0.5 s have passed, and an empty list still waits one
            // frame.
            list.ForEach(f => maxSecond = f.Key);

            while (currentSecond <= maxSecond)
            {
                currentSecond += Time.deltaTime;

                // Entries fire in list order and at most one per frame, since currentIndex
                // advances by one only when the current entry is due.
                if (currentIndex < list.Count)
                {
                    BattleAudioTimelinePair currentAudio = list[currentIndex];

                    if (currentSecond >= currentAudio.Key)
                    {
                        if (isCritical)
                        {
                            AudioManager.PlayForSE(currentAudio.Value.criticalAudioClip);
                        }
                        else
                        {
                            AudioManager.PlayForSE(currentAudio.Value.normalAudioClip);
                        }
                        currentIndex++;
                    }

                }

                yield return new WaitForEndOfFrame();
            }

            yield break;
        }
    }
}
