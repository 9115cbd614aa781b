/*
 * Runs queued effects one at a time. Each effect's coroutine is started, a second coroutine polls
 * IsFinished at the end of every frame, and only then does the next effect start. Once the index
 * passes the end, the queue is cleared and execution ends. Effects added during a run are still
 * reached, because Count is rechecked at each step.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views.Battle;
using UnityEngine;

namespace Selririx.Moefan.Managers
{
	public class BattleEffectManager : Selririx.Framework.SingletonSelririxMonoBehaviour<BattleEffectManager>
    {
		private List<Effect> effects = new List<Effect>();
        private bool isExecuting = false;

        public void CreateEffect(BattleEffectControllerContainer becc, ActionResult actionResult){
			AddEffect(new BattleEffectCreator().Create(becc, actionResult));
		}

		public bool IsExecuting(){
			return isExecuting;
		}

		public bool HasEffect(){
			return (effects.Count > 0);
		}
		
		public void AddEffects(List<Effect> effects) {
			this.effects.AddRange(effects);
        }
        
        public void AddEffect(Effect effect) {
            effects.Add(effect);
        }

        private void ClearEffect() {
            effects = new List<Effect>();
        }
        	
		public void DestoryEffect() {
			// Stopping all coroutines halts both the running effect and its wait loop before the
			// queue is cleared.
			this.StopAllCoroutines();
			isExecuting = false;
			ClearEffect();
		}

        public void Execute() {
            // A second Execute during a run is ignored, so the queue is never walked twice at
            // once.
            if (isExecuting) return;
            isExecuting = true;
            DoExecute(0);
        }

        private void DoExecute(int index) {
            if (index >= effects.Count) {
				ClearEffect();
				isExecuting = false;
				return;
            }
            Effect effect = effects[index];
                 
            StartCoroutine(effect.Execute());
            Wait(() => {
                return !effect.IsFinished();
            }, () => {
                DoExecute(index + 1);
            });
        }

        private void Wait(Func<bool> waitingCondition, Action waitEndedAction) {
            this.StartCoroutine(WaitLoop(waitingCondition, waitEndedAction));
        }

        System.Collections.IEnumerator WaitLoop(Func<bool> waitingCondition, Action waitEndedAction) {
            // The condition is checked before the first yield, so an effect that is already
            // finished advances without waiting a frame.
            while (waitingCondition()) {
                yield return new WaitForEndOfFrame();
            }
            waitEndedAction();
        }
	}
}
