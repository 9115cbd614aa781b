/*
 * Holds a normal and a critical sound effect key for one hit, and declares the serializable table
 * and key/value pair types that map a float time to such a BattleAudio component.
 */
using UnityEngine;
using Selririx.Moefan.Managers;
using Selririx.Framework;

namespace Selririx.Moefan.Views
{
    public class BattleAudio : SelririxMonoBehaviour
    {
        public SEKey normalAudioClip;
        public SEKey criticalAudioClip;
    }

    [System.Serializable]
    public class BattleAudioTimelineTable : TableBase<float, BattleAudio, BattleAudioTimelinePair>
    {
    }

    [System.Serializable]
    public class BattleAudioTimelinePair : KeyAndValue<float, BattleAudio>
    {
        public BattleAudioTimelinePair(float key, BattleAudio value) : base(key, value)
        {
        }
    }
}
