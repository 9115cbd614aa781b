/*
 * Blinks a chant visual. StartChanting activates the GameObject and starts a looping iTween fade,
 * and StopChanting stops the object's tweens and hides it. isChanting turns a repeated Start or
 * Stop into a no-op.
 */
using UnityEngine;
using Selririx.Moefan.Models.Battle;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterSkillIndicatorLampChantController : SelririxMonoBehaviour
	{
		bool isChanting = false;
		float chantingLoopTime = 0.3f;

		public void StartChanting()
		{
			if (isChanting)
				return;

			isChanting = true;
			gameObject.SetActive(true);
			Chant();
		}

		public void StopChanting()
		{
			if (!isChanting)
				return;


			iTween.Stop(gameObject);

			gameObject.SetActive(false);

			isChanting = false;
		}

		void Chant()
		{
			// Fades from alpha 1 over 0.3 s with linear easing. The loop type restarts the fade
			// every cycle until iTween.Stop is called.
			iTween.FadeFrom(gameObject, iTween.Hash(new object[] {
                "alpha", 1.0f,
				"amount", 0.0f,
                "time", chantingLoopTime,
                "easetype", iTween.EaseType.linear,
                "looptype", iTween.LoopType.loop
            }));
		}
	}
}
