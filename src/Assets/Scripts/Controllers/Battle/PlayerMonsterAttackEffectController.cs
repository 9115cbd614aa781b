/*
 * Plays a short hit animation and then hides the object: DoHit gives the Animator a fresh
 * controller, enables it, waits 0.2 seconds of game time, then disables the Animator and
 * deactivates the GameObject.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterAttackEffectController : SelririxMonoBehaviour
	{
		private string effectName;
		private RuntimeAnimatorController runtimeAnimatorController;
		private float hitAnimatingSpan = 0.2f;
		public void Initialize(string effectName)
		{
			this.effectName = effectName;
		}
		public IEnumerator DoHit()
		{
			var animator = GetComponent<Animator>();
			// Object.Instantiate returns a clone, so this Animator drives its own controller
			// instance and not the shared asset.
			animator.runtimeAnimatorController = Object.Instantiate(runtimeAnimatorController);
			animator.enabled = true;
			float time = 0.0f;
			while (time < hitAnimatingSpan)
			{
				// Elapsed time comes from TimeManager's delta, so the span follows that clock; the
				// loop yields once per frame until the span is reached.
				time += TimeManager.Instance.DeltaTime;
				yield return new WaitForEndOfFrame();
			}
			animator.enabled = false;
			gameObject.SetActive(false);
		}
	}
}
