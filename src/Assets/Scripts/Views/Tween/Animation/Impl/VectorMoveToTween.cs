/*
 * Moves the target to an absolute position with iTween.MoveTo, in local or world space as isLocal
 * selects. iTween's completion message is routed back to the caller's callback, and Stop also
 * halts iTween on the target.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl {
	public class VectorMoveToTween : AbstractTween {

		public float time;
		public Vector3 position;
		public bool isLocal;
		public iTween.EaseType easeType;
		
		protected override void PlayStart (Action callback) {
			
			Hashtable _args = new Hashtable ();
			_args.Add ("position", this.position);
			_args.Add ("time", this.time);
			_args.Add ("isLocal", this.isLocal);
			_args.Add ("easeType", this.easeType.ToString());
			_args.Add ("oncompletetarget", this.gameObject);
			_args.Add ("oncomplete", "VectorMoveToTweenCallback");
			_args.Add ("oncompleteparams", new SendMessageCallbackContainer (callback, this));

			iTween.MoveTo (this.target, _args);
		}
		
		/// <summary>
		/// The completion SendMessage reaches every tween of this type on the same GameObject. The
		/// tween reference in the container picks out the one that started this move.
		/// </summary>
		protected void VectorMoveToTweenCallback (SendMessageCallbackContainer callbackContainer) {
			if (callbackContainer.tween.Equals (this)) {
				callbackContainer.callback ();
			}
		}
		
		public override void Stop() {
			base.Stop ();
			iTween.Stop (this.target);
		}
		
		public class SendMessageCallbackContainer {
			public Action callback;
			public AbstractTween tween;
			
			public SendMessageCallbackContainer(Action callback, AbstractTween tween) {
				this.callback = callback;
				this.tween = tween;
			}
		}
	}
}
