/*
 * Plays an AnimationCurve over a fixed duration by feeding its value to a caller's delegate once
 * per frame. Create builds a processor for a curve and a duration. Execute records the start time
 * and runs the loop as a coroutine on the given tween component, so the loop stops if that
 * component's coroutines are stopped. An optional Callback runs once the duration has passed.
 */
namespace Selririx.Moefan.Utils
{
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Views.Tween.Animation;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class AnimationCurveProcessor
    {
        public delegate void ApplyCurveProcess(float curveValue);

        public static InternalAnimationCurveProcessor Create(AnimationCurve curve, float time)
        {
            return new InternalAnimationCurveProcessor(curve, time);
        }

        public class InternalAnimationCurveProcessor
        {
            private AnimationCurve curve;
            private float time;
            /// <summary>
            /// Set by Execute; each frame's elapsed time is measured from it.
            /// </summary>
            private float startTime;
            private Action callback;

            public InternalAnimationCurveProcessor(AnimationCurve curve, float time)
            {
                this.curve = curve;
                this.time = time;
            }

            public Action Callback
            {
                set { callback = value; }
            }

            /// <summary>
            /// Execute the specified process and tweenInstance.
            /// </summary>
            /// <param name="process">Process.</param>
            /// <param name="tweenInstance">Tween instance.</param>
            public void Execute(ApplyCurveProcess process, AbstractCurveTween tweenInstance)
            {
                startTime = Time.time;
                tweenInstance.StartCoroutine(ExecuteCoroutine(process));
            }

            private IEnumerator ExecuteCoroutine(ApplyCurveProcess process)
            {
                while (true)
                {
                    float diffTime = DiffTime();
                    // Progress is elapsed time over duration, clamped to 1. With time 2 and 0.5
                    // seconds elapsed, the curve is read at 0.25; at 2.3 seconds it is read at 1.
                    float value = curve.Evaluate(Mathf.Min(1.0f, diffTime / time));
                    process(value);
                    // The check follows process, so for a positive time the last call always gets
                    // the curve's value at 1 before the loop ends; a time of 0 ends the loop after
                    // the first call.
                    if (diffTime >= time)
                    {
                        break;
                    }
                    yield return new WaitForEndOfFrame();
                }
                // Callback is read only here, so it may be set any time before the loop ends.
                if (callback != null)
                {
                    callback();
                }
            }

            private float DiffTime()
            {
                return Time.time - startTime;
            }
        }
    }
}
