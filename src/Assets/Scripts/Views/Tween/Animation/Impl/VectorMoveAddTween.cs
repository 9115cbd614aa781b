/*
 * Moves the target by a relative offset with iTween.MoveAdd. PlayStart builds the iTween argument
 * table. When the move completes, iTween sends VectorMoveAddTweenCallback to this GameObject with
 * a container that holds the caller's callback and this tween. Stop also halts iTween on the
 * target.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Animation.Impl {
	public class VectorMoveAddTween : AbstractTween {

		public float time;
		public Vector3 position;
		public iTween.EaseType easeType;
		
		protected override void PlayStart (Action callback) {
			
			Hashtable _args = new Hashtable ();

			// Only non-zero axes are added, so a zero component leaves its key out of the argument
			// table.
			if (this.position.x != 0) {
				_args.Add ("x", this.position.x);
			}
			if (this.position.y != 0) {
				_args.Add ("y", this.position.y);
			}
			if (this.position.z != 0) {
				_args.Add ("z", this.position.z);
			}
			_args.Add ("time", this.time);
			_args.Add ("easeType", this.easeType.ToString());
			_args.Add ("oncompletetarget", this.gameObject);
			_args.Add ("oncomplete", "VectorMoveAddTweenCallback");
			_args.Add ("oncompleteparams", new SendMessageCallbackContainer (callback, this));

			iTween.MoveAdd (this.target, _args);
		}
		
		protected void VectorMoveAddTweenCallback (SendMessageCallbackContainer callbackContainer) {
			// The SendMessage reaches every component on this GameObject that has this method.
			// Only the tween that started the move runs the callback.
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
