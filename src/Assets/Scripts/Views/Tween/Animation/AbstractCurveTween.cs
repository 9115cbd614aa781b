/*
 * Base for tweens that sample an AnimationCurve over time seconds and pass each value, multiplied
 * by scale, to ApplyAnimation. The completion callback from AbstractTween is handed to the curve
 * processor.
 */
using Selririx.Moefan.Utils;
using UnityEngine;
using System;

namespace Selririx.Moefan.Views.Tween.Animation
{
    public abstract class AbstractCurveTween : AbstractTween
    {
        public float time;
        public AnimationCurve curve;
        public float scale = 1.0f;

        protected AnimationCurveProcessor.InternalAnimationCurveProcessor processor;

        protected override void PlayStart(Action callback)
        {
            processor = AnimationCurveProcessor.Create(this.curve, this.time);
            processor.Callback = callback;
            processor.Execute((value) =>
            {
                // Frames are skipped while target is null.
                if (this.target != null)
                { 
                    ApplyAnimation(value * scale);
                }
            }, this);
        }

        protected abstract void ApplyAnimation(float curveValue);
    }
}
