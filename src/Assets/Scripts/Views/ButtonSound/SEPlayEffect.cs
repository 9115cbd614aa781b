/*
 * Plays a serialized timeline of sound effect keys as soon as the object starts, firing each entry
 * once the elapsed time reaches its key; SETimelineTable and SETimelinePair hold that float-to-key
 * list as serialized data.
 */
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;

namespace Selririx.Moefan.Views.ButtonSound
{
    [System.Serializable]
    public class SETimelineTable : TableBase<float, SEKey, SETimelinePair>
    {
    }

    [System.Serializable]
    public class SETimelinePair : KeyAndValue<float, SEKey>
    {
        public SETimelinePair(float key, SEKey value) : base(key, value)
        {
        }
    }

    public class SEPlayEffect : SelririxMonoBehaviour
    {
        public SETimelineTable table;

        private IEnumerator Start()
        {
            int currentIndex = 0;
            float currentSecond = 0.0f;
            float maxSecond = 0.0f;

            List<SETimelinePair> list = this.table.GetList();
            // maxSecond ends as the last entry's key, so the run stops once the elapsed time
            // passes it; an empty list still waits one frame.
            list.ForEach(f => maxSecond = f.Key);

            while (currentSecond <= maxSecond)
            {
                currentSecond += Time.deltaTime;

                if (currentIndex < list.Count)
                {
                    SETimelinePair currentAudio = list[currentIndex];
                    // Entries fire in list order and at most one per frame.
                    if (currentSecond >= currentAudio.Key)
                    {
                        AudioManager.PlayForSE(currentAudio.Value);
                        currentIndex++;
                    }
                }

                yield return new WaitForEndOfFrame();
            }

            yield break;
        }
    }
}
