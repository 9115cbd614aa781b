/*
 * Plays one copied set of tweens per call, after waiting delay seconds, and remembers the latest
 * set so StopCurrent can stop and destroy it. A counter captured by the end callback counts
 * finished tweens. When the last one reports, the callback runs the caller's callback, destroys
 * the copies and, if loop is set, starts a new run with the same PlayProperty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Animation;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Views.Tween.Player.Impl {
	public class BasicTweenPlayer : AbstractTweenPlayer {
		
		private PlayContainer currentContainer;
		private object lockObject = new object();
		
		public void StopCurrent () {
			if (this.currentContainer != null && this.currentContainer.ContainerInstance != null) {
				lock(lockObject) {
					foreach (AbstractTween tween in this.currentContainer.Animations) {
						tween.Stop();
					}
					Destroy(this.currentContainer.ContainerInstance);
				}
			}
		}
		
		override public void Play (PlayProperty property) {
			lock(lockObject) {
				// currentContainer is replaced before the coroutine starts, so StopCurrent can
				// already stop a run that is still waiting out its delay.
				PlayContainer container = this.GetAnimations (property);
				this.currentContainer = container;
				this.StartCoroutine (this.PlayCoroutine (container, property));	
			}
		}
		
		private IEnumerator PlayCoroutine (PlayContainer container, PlayProperty property) {
			if (delay > 0.0f) {
				yield return new WaitForSeconds (delay);
			}
			
			Play (container, property);
		}
		
		private void Play (PlayContainer container, PlayProperty property) {
			
			AbstractTween[] animations = container.Animations;
			GameObject containerInstance = container.ContainerInstance;
			
			// Example: three tweens start the count at 3, and only the third completion brings it
			// to 0 and fires the callback and cleanup. With no tweens the count never changes, so
			// neither the callback nor the cleanup runs.
			int animationCount = animations.Length;
			
			Action callback = property.Callback;
			
			Action animationEndCallback = delegate() {

						lock(lockObject) {
							
							animationCount--;
							if (animationCount <= 0) {
								if (callback != null) {
									callback ();
								}

								Destroy (containerInstance);
								if (loop) {
									Play(property);
								}
							}
							
						}
			};
			
			foreach (AbstractTween tween in animations) {
				tween.Play (animationEndCallback);
			}
		}
	}
}
