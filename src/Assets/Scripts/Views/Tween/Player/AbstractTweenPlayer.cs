/*
 * Base for players that run a set of AbstractTween components as one animation. The convenience
 * Play overloads pack a callback and an optional group into a PlayProperty and pass it to the
 * subclass's Play(PlayProperty). Start plays once automatically when autoPlay is set.
 * GetAnimations builds each run's working set by copying the matching tweens onto a fresh child
 * object and aiming the copies at the target. It returns the child and the copies together as a
 * PlayContainer.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Animation;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Player {
	public abstract class AbstractTweenPlayer : SelririxMonoBehaviour {
		
		public bool autoPlay;
		public bool loop;
		public float delay;
		
		public GameObject animationContainer;
		
		abstract public void Play (PlayProperty property);

		virtual public void Play (Action callback = null) {
			var property = new PlayProperty ();
			property.Callback = callback;
			this.Play (property);
		}

		virtual public void Play (string group, Action callback = null) {
			var property = new PlayProperty ();
			property.Callback = callback;
			property.Group = group;
			this.Play (property);
		}
		
		private void Awake () {
			
		}
		
		private void Start () {
			if (autoPlay) {
				Play ();
			}
		}
		
		/// <summary>
		/// The source container is chosen in this order: the inspector's animationContainer first,
		/// then the property's AnimationContainer, then this GameObject.
		/// </summary>
		protected PlayContainer GetAnimations (PlayProperty property) {
			GameObject container = animationContainer;
			if (container == null) {
				container = property.AnimationContainer;
				if (container == null) {
					container = this.gameObject;
				}
			}
			AbstractTween[] original = container.GetComponents<AbstractTween> ();

			// Tweens are copied rather than played in place, so every run has its own instances
			// and the originals stay untouched as templates. BasicTweenPlayer destroys this child
			// when its run ends or is stopped.
			GameObject newContainerInstance = this.gameObject.CreateChild ();
			foreach (AbstractTween origin in original) {
				// A null Group copies every tween. Otherwise only tweens whose group matches
				// exactly are copied.
				if (property.Group == null || origin.group == property.Group) {
					origin.CopyTo<AbstractTween> (newContainerInstance);
				}
			}
			AbstractTween[] clone = newContainerInstance.GetComponents<AbstractTween> ();
			
			GameObject target = property.Target;
			if (target == null) {
				target = this.gameObject;
			}
			foreach (AbstractTween _clone in clone) {
				_clone.Target = target;
			}
			
			return new PlayContainer (newContainerInstance, clone);
		}
		
		public class PlayProperty {
			public Action Callback {
				get;
				set;
			}
			public string Group {
				get;
				set;
			}
			public GameObject AnimationContainer {
				get;
				set;
			}
			public GameObject Target {
				get;
				set;
			}
		}
		
		protected class PlayContainer {
			public PlayContainer(GameObject containerInstance, AbstractTween[] animations) {
				this.ContainerInstance = containerInstance;
				this.Animations = animations;
			}
			
			public GameObject ContainerInstance {
				get;
				set;
			}	
			public AbstractTween[] Animations {
				get;
				set;
			}
		}
	}
}
