/*
 * Moves the target along a named iTweenPath with iTween MoveTo over time seconds, in local or
 * world space, and reports completion through PathMoveToTweenCallback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl
{
    public class PathMoveToTween : AbstractTween
    {
        public float time;
        public string iTweenPathName;
        public bool isLocal;
        public iTween.EaseType easeType;

        protected override void PlayStart(Action callback)
        {
            Vector3[] path = iTweenPath.GetPath(this.iTweenPathName);

            Hashtable param = new Hashtable();
            param.Add("path", path);
            param.Add("time", this.time);
            param.Add("isLocal", this.isLocal);
            param.Add("easeType", this.easeType.ToString());
            param.Add("oncompletetarget", this.gameObject);
            // iTween invokes this method by name on this GameObject with callback as its
            // parameter, so renaming the method breaks completion.
            param.Add("oncomplete", "PathMoveToTweenCallback");
            param.Add("oncompleteparams", callback);

            iTween.MoveTo(this.target, param);
        }

        protected void PathMoveToTweenCallback(Action callback)
        {
            callback();
        }
    }
}
