/*
 * Defines the effect classes that battle views compose into trees. Every effect runs as a
 * coroutine on the BattleEffectManager instance and reports completion through a flag set in
 * FinalizeExecution. Grouping effects start their children and poll IsFinished each frame, so a
 * child must reach FinalizeExecution for its parent to move on.
 */
using System;
using System.Linq;
using Selririx.Moefan.Utils.Extensions;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using UnityEngine;
using Managers = Selririx.Moefan.Managers;

namespace Selririx.Moefan.Views.Battle
{
    public abstract class BaseEffect: Effect
    {
        private bool isFinshed = false;
        abstract public IEnumerator Execute();

        public bool IsFinished()
        {
            return isFinshed;
        }

        /// <summary>
        /// Marks the effect finished and returns null, so yield return FinalizeExecution() also
        /// waits one frame after setting the flag.
        /// </summary>
        protected IEnumerator FinalizeExecution()
        {
            isFinshed = true;
            return null;
        }
        
        protected void StartCoroutine(IEnumerator e)
        {
            // Coroutines run on the BattleEffectManager singleton, so their lifetime follows that
            // component rather than any caller.
            MonoBehaviour mono = Managers.BattleEffectManager.Instance;
            mono.StartCoroutine(e);
        }
    }

    /// <summary>
    /// 処理を動かさずに、待つ
    /// </summary>
    public class DoNothingEffect : BaseEffect
    {
        public DoNothingEffect()
        {
        }

        public override IEnumerator Execute()
        {
            yield return FinalizeExecution();
        }
    }

    public class WaitEffect : BaseEffect
    {
        private float second;

        public WaitEffect(float second)
        {
            this.second = second;
        }

        public override IEnumerator Execute()
        {
            // Accumulates TimeManager's DeltaTime per frame: with second 0.5 and a delta of 0.2,
            // the loop ends after three frames, at 0.6.
            float duration = 0f;
            while(duration < second)
            {
                duration += Managers.TimeManager.Instance.DeltaTime;
                yield return new WaitForEndOfFrame();
            }
            yield return FinalizeExecution();
        }
    }

    public class Wait1SecondEffect : WaitEffect
    {
        public Wait1SecondEffect()
            : base(1.0f)
        {
        }
    }

    /// <summary>
    /// 条件がtrueの場合のみ処理を動かさずに待つ
    /// </summary>
    public class WaitWithConditionEffect : BaseEffect
    {
        private float second;
        private Func<bool> waitCondition;

        public WaitWithConditionEffect(float second, Func<bool> waitCondition)
        {
            this.second = second;
            this.waitCondition = waitCondition;
        }

        public override IEnumerator Execute()
        {
            // The condition is checked once at start; if it is false the effect finishes without
            // waiting, and later changes do not cut a wait short.
            if (waitCondition())
            {
                float duration = 0f;
                while (duration < second)
                {
                    duration += Managers.TimeManager.Instance.DeltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }
            yield return FinalizeExecution();
        }
    }

    public class CallbackEffect : BaseEffect
    {
        private Action callback = () => { };

        public CallbackEffect(Action callback)
        {
            this.callback = callback;
        }

        public override IEnumerator Execute()
        {
            callback();
            yield return FinalizeExecution();
        }
    }

    /// <summary>
    /// 登録済みのEffectを同期して実行
    /// </summary>
    public class ParallelEffect : BaseEffect
    {
        private List<Effect> effects;

        public ParallelEffect() : this(new List<Effect>())
        {
        }

        public ParallelEffect(List<Effect> effects)
        {
            this.effects = effects;
        }

        public override IEnumerator Execute()
        {
            // All children start in this frame, each running synchronously up to its first yield,
            // so a child with no waiting is already finished here.
            foreach (Effect effect in effects)
            {
                StartCoroutine(effect.Execute());
            }

            // An empty list finishes at once, after the final one-frame yield.
            while (effects.Any(effect => !effect.IsFinished()))
            {
                yield return new WaitForEndOfFrame();
            }
            yield return FinalizeExecution();
        }

        public void Add(Effect effect)
        {
            effects.Add(effect);
        }
    }

    /// <summary>
    /// 登録済みのEffectを順番に実行
    /// </summary>
    public class SequentialEffect : BaseEffect
    {
        private List<Effect> effects;

        public SequentialEffect() : this(new List<Effect>())
        {
        }

        public SequentialEffect(List<Effect> effects)
        {
            this.effects = effects;
        }

        public override IEnumerator Execute()
        {
            foreach (Effect effect in effects)
            {
                // The next child starts only when the current one reports finished; if a child
                // finishes in its first step, the loop moves on without waiting a frame.
                StartCoroutine(effect.Execute());
                while (!effect.IsFinished())
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            yield return FinalizeExecution();
        }

        /// <summary>
        /// Adding while Execute is still iterating the list makes its foreach throw
        /// InvalidOperationException, so the sequence must be complete before it runs.
        /// </summary>
        public void Add(Effect effect)
        {
            effects.Add(effect);
        }
    }

    public class DefaultEffect : BaseEffect
    {
        private IEnumerator e;

        public DefaultEffect(IEnumerator e)
        {
            this.e = e;
        }

        public override IEnumerator Execute()
        {
            // Forwards each value yielded by the wrapped iterator, so waits such as WaitForSeconds
            // inside it take effect; the iterator is consumed by this run.
            while (e.MoveNext())
            {
                yield return e.Current;
            }
            yield return FinalizeExecution();
        }
    }
}
