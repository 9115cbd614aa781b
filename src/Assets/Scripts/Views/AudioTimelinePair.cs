/*
 * Serializable pair of a time in seconds and the AudioClip to play at that time, built on
 * KeyAndValue.
 */
using System;
using Selririx.Framework;
using UnityEngine;

namespace Selririx.Moefan.Views
{
    [System.Serializable]
    public class AudioTimelinePair : KeyAndValue<float, AudioClip>
    {
        public AudioTimelinePair(float key, AudioClip value): base(key, value)
        {
        }
    }
}
