/*
 * Base class for the controllers that stage a battle's visual effects. Subclasses return an Effect
 * for each phase of an action. DoEffect finds the target's controller through the container. It
 * may spawn an effect prefab on that target, and then it runs the target's reaction effect. The
 * reaction is either handed to the prefab's BattleEffectSetting or started after a fixed delay.
 * The class also builds the deduplicated message lines shown when extra statuses are granted or
 * removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views;
using Selririx.Moefan.Views.Battle;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle
{
    /// <summary>
    /// Coroutine work is started on this MonoBehaviour, so spawned shooters and audio run for as
    /// long as this component is active.
    /// </summary>
    public abstract class BattleEffectController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Subclasses supply one Effect per phase: cut-in, chain, action begin, the action and
        /// reaction for each result kind (attack, recover, extra status), reaction end and action
        /// end.
        /// </summary>
        public abstract Effect CutIn (BattleEffectControllerContainer becc, ActionResult actionResult);
        public abstract Effect Chain (ActionResult actionResult);
        public abstract Effect ActionBegin (BattleEffectControllerContainer becc, ActionResult actionResult);
        public abstract Effect Action (BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult);
        public abstract Effect Action (BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult);
        public abstract Effect Action (BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult);
        public abstract Effect Reaction (BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult);
        public abstract Effect Reaction (BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult);
        public abstract Effect Reaction (BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult);
        public abstract Effect ReactionEnd (BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult);
        public abstract Effect ReactionEnd (BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult);
        public abstract Effect ReactionEnd (BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult);
        public abstract Effect ActionEnd (BattleEffectControllerContainer becc, ActionResult actionResult);

        /// <summary>
        /// The prefab must carry either a BattleEffectSetting or an EffectSecond component. The
        /// branch taken depends on which one is present, and BattleEffectSetting wins if both are
        /// there.
        /// </summary>
        protected virtual IEnumerator EffectFromBattleEffectSetting (GameObject effect, Effect reaction, bool isCritical)
        {
            var baEffect = effect.GetComponent<BattleAudioPlayEffect>();
            if (baEffect != null)
            {
                // Audio is started as a separate coroutine and not awaited, so sound plays
                // alongside the visual timing instead of delaying it.
                StartCoroutine(baEffect.StartEffect(isCritical));
            }

            var bes = effect.GetComponent<BattleEffectSetting>();
            if (bes != null)
            {
                // partial effect
                var bef = bes.Effect(reaction.Execute());

                // The nested enumerator is stepped by hand and each value it yields is passed up,
                // so the caller's single coroutine drives the whole effect.
                while (bef.MoveNext()) {
                    yield return bef.Current;
                }

            } else {
                // full effect
                var effectSecond = effect.GetComponent<EffectSecond>().effectSecond;
                // The reaction starts only after the prefab's fixed duration, so the target reacts
                // once the visual has finished.
                yield return new WaitForSeconds(effectSecond);

                var re = this.RunEffect (reaction, 0f);
                while (re.MoveNext ()) {
                    yield return re.Current;
                }
            }
        }



        /// <summary>
        /// Waits the given seconds and then steps through the effect's enumerator. This lets a
        /// delay and an effect run as one sequence.
        /// </summary>
        IEnumerator RunEffect (Effect e, float waitSecond)
        {
            yield return new WaitForSeconds (waitSecond);

            var ee = e.Execute ();
            while (ee.MoveNext ()) {
                yield return ee.Current;
            }
        }

        /// <summary>
        /// reactionEffect is a factory that takes the target's controller, so the reaction Effect
        /// is built from the target's side. With no EffectPattern the reaction runs at once and no
        /// prefab is spawned. Otherwise the prefab is created before the factory is called, and its
        /// timing governs when the reaction plays.
        /// </summary>
        protected IEnumerator DoEffect (BattleEffectControllerContainer becc, 
            AbilityParameter parameter, Func<BattleEffectController,Effect> reactionEffect, bool isCritical = false)
        {
            var targetController = becc.GetByBattleObject (parameter.TargetObject);
            if (parameter.EffectPattern == null) {
                var effect = reactionEffect(targetController);
                var exec = effect.Execute ();
                while (exec.MoveNext ()) {
                    yield return exec.Current;
                }

                yield break;
            }

            // The prefab is created, and any shooter on it is started, before the reaction effect
            // is built and run.
            var effectObject = this.CreateEffect (becc, targetController, parameter.EffectPattern);
            var e = this.EffectFromBattleEffectSetting (effectObject, reactionEffect(targetController), isCritical);
            while (e.MoveNext ()) {
                yield return e.Current;
            }
        }

        /// <summary>
        /// The target controller gets this controller as the owner both when it gives the aim point
        /// and when it parents the prefab, so overrides can choose a position or parent based on
        /// who is acting. The target position is read before the prefab exists, and a shooter on
        /// the prefab is aimed at that point and fired in a separate coroutine.
        /// </summary>
        protected GameObject CreateEffect (BattleEffectControllerContainer becc,
                                   BattleEffectController targetController,
                                   string effectPattern)
        {
            var targetPosition = targetController.GetTargetPosition (this);

            var effectPrefab = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadBattleEffect (effectPattern);
            var effect = Instantiate (effectPrefab) as GameObject;
            targetController.SetEffectParent (this, effect);

            var shooter = effect.GetComponent<AbstractShooter> ();
            if (shooter != null) {
                shooter.Initialize (targetPosition);
                StartCoroutine (shooter.Shoot ());
            }

            return effect;
        }

        /// <summary>
        /// Default aim point is this controller's own world position; subclasses may return another
        /// point for the given owner.
        /// </summary>
        protected virtual Vector3 GetTargetPosition (BattleEffectController ownerTargetController)
        {
            return this.gameObject.transform.position;
        }

        /// <summary>
        /// Default behaviour parents the spawned effect under this controller's transform.
        /// </summary>
        protected virtual void SetEffectParent (BattleEffectController ownerTargetController, GameObject effect)
        {
            this.transform.AppendChild (effect.transform, false);
        }

        /// <summary>
        /// Shows the extra-status lines for one second. Exec turns the information controller's
        /// coroutine into an Effect that can be chained like the others.
        /// </summary>
        protected Effect ShowExtraStatusInformation (BattleEffectControllerContainer becc, ExtraStatusChangeResult extraStatusChangeResult)
        {
            return becc.GetBattleInformationController ().Show (GetExtraStatusInformationTexts (extraStatusChangeResult), 1.0f).Exec ();
        }

        /// <summary>
        /// Message wording depends on the kind of controller. Team-level controllers produce one
        /// team-wide line per status. Any other controller produces one line per target, naming the
        /// target when it is a BattleMonster. For example, two non-monster targets given the same
        /// status yield two identical lines, which the final Distinct collapses into one. If both
        /// the granted and the recovered status are null, the list is empty, and
        /// BattleInformationController.Show then shows nothing.
        /// </summary>
        protected List<string> GetExtraStatusInformationTexts (ExtraStatusChangeResult extraStatusChangeResult)
        {
            var texts = new List<string> ();

            if (extraStatusChangeResult.ExtraStatus != null) // 状態変化付与
            {
                var extraStatusText = extraStatusChangeResult.ExtraStatus.ExtraStatus.Setting ().Name;
                if (this is PlayerTeamBattleEffectController) {
                    texts.Add (string.Format ("味方全体に{0}の効果", extraStatusText));
                } else if (this is EnemyTeamBattleEffectController) {
                    texts.Add (string.Format ("敵全体に{0}の効果", extraStatusText));
                } else {
                    foreach (var target in extraStatusChangeResult.Targets) {
                        if (target is BattleMonster) {
                            var monster = target as BattleMonster;
                            texts.Add (string.Format ("{0}に{1}の効果", monster.GetName (), extraStatusText));
                        } else {
                            texts.Add (string.Format ("{0}の効果", extraStatusText));
                        }
                    }
                }
            }
        
            if (extraStatusChangeResult.RecoverExtraStatus != null) // 状態変化回復
            {
                // Each recovered status gets its own message, or one per target on non-team
                // controllers, so removing two statuses from three monsters yields six lines.
                foreach (var existentExtraStatus in extraStatusChangeResult.RecoverExtraStatus) {
                    var extraStatusText = existentExtraStatus.ExtraStatus.Setting ().Name;
                    if (this is PlayerTeamBattleEffectController) {
                        texts.Add (string.Format ("味方全体の{0}の効果を解除", extraStatusText));
                    } else if (this is EnemyTeamBattleEffectController) {
                        texts.Add (string.Format ("敵全体の{0}の効果を解除", extraStatusText));
                    } else {
                        foreach (var target in extraStatusChangeResult.Targets) {
                            if (target is BattleMonster) {
                                var monster = target as BattleMonster;
                                texts.Add (string.Format ("{0}の{1}の効果を解除", monster.GetName (), extraStatusText));
                            } else {
                                texts.Add (string.Format ("{0}の効果を解除", extraStatusText));
                            }
                        }
                    }
                }   
            }
            // Duplicates are removed because the non-monster branch can emit the same text once
            // per target.
            return texts.Distinct ().ToList ();
        }
    }
}
