/*
 * Starts an iTween ColorTo on the target with the configured color, time and ease; completion
 * comes back through ColorToTweenCallback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class ColorToTween : AbstractTween
    {
        public float time;
        public Color color;
        public iTween.EaseType easeType;

        protected override void PlayStart(Action callback)
        {
            Hashtable param = new Hashtable();
            param.Add("color", this.color);
            param.Add("time", this.time);
            param.Add("easeType", this.easeType.ToString());
            param.Add("oncompletetarget", this.gameObject);
            // Method name that iTween looks up on this GameObject at completion, with the callback
            // passed as its parameter.
            param.Add("oncomplete", "ColorToTweenCallback");
            param.Add("oncompleteparams", callback);
            iTween.ColorTo(this.target, param);
        }

        protected void ColorToTweenCallback(Action callback)
        {
            callback();
        }
    }
}
