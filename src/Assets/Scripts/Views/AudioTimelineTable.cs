/*
 * Serializable table of AudioTimelinePair entries whose list AudioPlayEffect reads and plays in
 * order.
 */
using System;
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views
{
    [System.Serializable]
    public class AudioTimelineTable : TableBase<float, AudioClip, AudioTimelinePair>
    {
        public AudioTimelineTable()
        {
        }
    }
}
