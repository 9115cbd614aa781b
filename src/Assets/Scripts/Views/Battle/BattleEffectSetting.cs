/*
 * Switches both additive effect cameras on while its object exists and off when it is destroyed.
 * Its Effect coroutine plays for effectSecond, starts a reaction at listed moments, then destroys
 * the object.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
    public class BattleEffectSetting : SelririxMonoBehaviour
    {
        /// <summary>
        /// エフェクトの再生秒
        /// </summary>
        public float effectSecond;

        /// <summary>
        /// エフェクトの再生秒の間に、リアクションのエフェクトを開始する秒数
        /// この秒数は実際の秒数ではなく、再生スピードに関わらずの値
        /// </summary>
        public List<float> reactionCallSecond;

        public bool isInTargetObject;

        // Use this for initialization
        void Start()
        {
            EffectAdditiveCameraManager.Instance.On();
            EffectAdditive3DCameraManager.Instance.On();
        }

        void OnDestroy()
        {
            EffectAdditiveCameraManager.Instance.Off();
            EffectAdditive3DCameraManager.Instance.Off();
        }

        public IEnumerator Effect(IEnumerator reaction)
        {
            float current = 0f;
            Queue<float> q = new Queue<float>(reactionCallSecond);

            if (q.Count > 0)
            {
                float nextReaction = q.Dequeue();

                while (current < effectSecond)
                {
                    current += Time.deltaTime;

                    // Example with times 0.3 and 0.8 and effectSecond 1: the reaction starts on
                    // the first frames past 0.3 and 0.8; afterwards nextReaction becomes 2, beyond
                    // effectSecond, so it never triggers again.
                    if (current >= nextReaction)
                    {
                        // Started on this component, so the reaction coroutine stops when this
                        // GameObject is destroyed below.
                        StartCoroutine(reaction);

                        if (q.Count > 0)
                        {
                            nextReaction = q.Dequeue();
                        }
                        else
                        {
                            nextReaction = effectSecond + 1f;
                        }
                    }

                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                // Without reaction times, the reaction runs only after the whole effect, inline in
                // this coroutine.
                yield return new WaitForSeconds(effectSecond);

                while (reaction.MoveNext())
                {
                    yield return reaction.Current;
                }
            }

            Destroy(gameObject);
        }
    }
}
