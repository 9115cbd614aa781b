/*
 * Plays a named EmotePlayer timeline by setting it as the main timeline. It then polls at each end
 * of frame until the timeline is no longer playing, and only then calls the completion callback.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class EmoteTimelineTween : AbstractTween
    {
        public string timelineLabel;
        private EmotePlayer emotePlayer;

        protected override void PlayStart(Action callback)
        {
            if (this.emotePlayer == null)
            {
                this.emotePlayer = target.GetComponent<EmotePlayer>();
            }

            this.emotePlayer.mainTimelineLabel = this.timelineLabel;
            base.StartCoroutine(MonitorAnimation(this.timelineLabel, callback));
        }

        private IEnumerator MonitorAnimation(string timelineLabel, Action callback)
        {
            while (true)
            {
                // The first check runs as soon as the coroutine starts, so a timeline not yet
                // reported as playing completes at once.
                if (this.emotePlayer.IsTimelinePlaying(timelineLabel) == false)
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            callback();
        }
    }
}
