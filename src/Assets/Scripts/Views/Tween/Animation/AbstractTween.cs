/*
 * Base for one-shot tweens on this object. Play waits delay seconds in a coroutine, then calls
 * InitPlay to capture start state and PlayStart to begin. The subclass must invoke the supplied
 * callback when done, which runs CompletePlay, clears isPlaying and then calls the caller's
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Selririx.Framework;

namespace Selririx.Moefan.Views.Tween.Animation
{
    public abstract class AbstractTween : SelririxMonoBehaviour
    {
        public string group;
        public float delay = 0.0f;

        protected GameObject target;

        protected bool isPlaying;

        public GameObject Target
        {
            set
            {
                this.target = value;
            }
        }

        void Awake()
        {
            // The target is this component's own GameObject unless it is set again before Play.
            this.Target = base.gameObject;
            this.Initialize();
        }

        protected virtual void Initialize()
        {
        }

        public void Play(Action callback = null)
        {
            Action playCallback = () =>
            {
                CompletePlay();
                this.isPlaying = false;
                if (callback != null)
                {
                    callback();
                }
            };
            base.StartCoroutine(this.PlayDelay(playCallback));
        }

        public virtual void Stop()
        {
            // Stops every coroutine on this component, including a pending delay; the completion
            // callback is not invoked.
            base.StopAllCoroutines();
            this.isPlaying = false;
        }

        private IEnumerator PlayDelay(Action callback)
        {
            if (this.delay > 0.0f)
            {
                yield return new WaitForSeconds(this.delay);
            }
            InitPlay();
            this.isPlaying = true;
            PlayStart(callback);
        }

        protected virtual void InitPlay()
        {
        }

        protected abstract void PlayStart(Action callback);

        protected virtual void CompletePlay()
        {
        }
    }
}
