/*
 * Builds the enemy monster's side of the battle visuals as Effect objects from EffectUtils (Seq,
 * Sync, Exec, Wait). Most of these wrap coroutines that run only when the caller plays them. The
 * effect methods read collaborators and prefabs that only Initialize sets, and SetShow gates them:
 * while isShow is false, most effects come back as empty sequences. An attack reaction plays
 * damage for each hit on this monster. Its ReactionEnd then settles the gauge, checks for death,
 * plays the death effect and any treasure drop, and raises onDropTreasure. ActionEnd also adds the
 * effects of poison ticks, and a single stun loop runs while the monster is stunned.
 */
using UnityEngine;
using JsonFx.Json;

using Selririx.Miscellaneous;
using Selririx.Moefan.Models.Battle;
using Selririx.Framework;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views;
using Selririx.Moefan.Views.Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common;


namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyBattleEffectController : BattleEffectController
    {

        /// <summary>
        /// Seconds passed to the short skill cut-in as its two timing arguments.
        /// </summary>
        float enemySkillCutInSecond = 0.25f;
        float enemySkillCutInWaitSecond = 0.8f;

        /// <summary>
        /// Seconds for the attack, damage, recover, gauge-settle and death animations. The damage
        /// value also paces DoDamaged and Reaction, and the damage text runs for twice that value,
        /// 0.8 s.
        /// </summary>
        float enemyAttackEffectSecond = 0.5f;
        float enemyMonsterDamagedEffectSecond = 0.4f;
        float enemyMonsterRecoverEffectSecond = 0.4f;
        float enemyMonsterDamagedGaugeEffectSecond = 0.1f;
        float enemyMonsterDiedEffectSecond = 0.8f;

        EnemyBattleMonster monster;
        EnemyMonsterController enemyMonsterController;
        EnemyMonsterImageController enemyMonsterImageController;
        EnemyMonsterLifePointController enemyMonsterLifePointController;
        EnemyMonsterDamagedTextController enemyMonsterDamagedTextController;
        BarrierLifePointController barrierLifePointController;
        /// <summary>
        /// Starts as an empty delegate so DropTreasure can invoke it even when nobody has
        /// subscribed. The event accessors below add to it and remove from it.
        /// </summary>
        System.Action<QuestMonsterDrop> onDropTreasureHandler = delegate { };
        GameObject monsterWarnSkillCutInPrefab;
        GameObject monsterSkillCutInPrefab;
        GameObject stunEffectPrefab;
        GameObject enemyDiedEffectPrefab;
        GameObject droppableTreasurePrefab;
        /// <summary>
        /// Handle of the running stun loop. ShowStunEffect clears it when it exits, and ReactionEnd
        /// starts no new loop while it is set.
        /// </summary>
        Coroutine stunEffect;
        /// <summary>
        /// Gate for almost every effect. It is false until SetShow(true) and is set back to false
        /// by DoDamageEnded when the monster dies.
        /// </summary>
        bool isShow;

        GameObject enemyDiedEffectObject;
        GameObject effectPositionObject;

        public event System.Action<QuestMonsterDrop> onDropTreasure
        {
            add
            {
                this.onDropTreasureHandler += value;
            }
            remove
            {
                this.onDropTreasureHandler -= value;
            }
        }

        /// <summary>
        /// Stores the collaborators and prefabs that the effect methods use. Nothing else sets
        /// them, so this must run before any effect is built.
        /// </summary>
        public void Initialize(EnemyBattleMonster monster,
            EnemyMonsterController enemyMonsterController,
            EnemyMonsterImageController enemyMonsterImageController,
            EnemyMonsterLifePointController enemyMonsterLifePointController,
            EnemyMonsterDamagedTextController enemyMonsterDamagedTextController,
            BarrierLifePointController barrierLifePointController,
            GameObject monsterWarnSkillCutIn, GameObject monsterSkillCutIn,
            GameObject stunEffectPrefab, GameObject enemyDiedEffectPrefab, GameObject droppableTreasurePrefab,
            GameObject effectPositionObject)
        {
            this.monster = monster;
            this.enemyMonsterController = enemyMonsterController;
            this.enemyMonsterImageController = enemyMonsterImageController;
            this.enemyMonsterLifePointController = enemyMonsterLifePointController;
            this.enemyMonsterDamagedTextController = enemyMonsterDamagedTextController;
            this.barrierLifePointController = barrierLifePointController;
            this.monsterWarnSkillCutInPrefab = monsterWarnSkillCutIn;
            this.monsterSkillCutInPrefab = monsterSkillCutIn;
            this.stunEffectPrefab = stunEffectPrefab;
            this.enemyDiedEffectPrefab = enemyDiedEffectPrefab;
            this.droppableTreasurePrefab = droppableTreasurePrefab;
            this.effectPositionObject = effectPositionObject;
        }

        public void SetShow(bool isShow)
        {
            this.isShow = isShow;
        }

        public override Effect CutIn(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            // A hidden enemy plays no cut-in, and the empty sequence still composes with the
            // caller's effects.
            if (!isShow)
            {
                return EffectUtils.Seq();
            }

            // A warned skill uses the full cut-in with the monster's battle image, placed and
            // sized from the large layout loaded for that image id. Other skills use the short
            // cut-in with the fixed timings above. Both are parented under the player team's
            // effect controller without keeping world position.
            if (monster.IsWarn())
            {
                var skillCutIn = GameObject.Instantiate(monsterWarnSkillCutInPrefab) as GameObject;
                skillCutIn.transform.SetParent(becc.GetPlayerTeamBattleEffectController().transform, false);
                var sprite = MonsterResourceManager.Instance.ReadBattleImage(monster.Param.Monster.GetBattleImageId());
                var pos = BattleResourceManager.Instance.LoadMonsterPosition(monster.Param.Monster.GetBattleImageId());
                var skillCutInController = skillCutIn.GetComponent<MonsterSkillEffectController>();
                return EffectUtils.Exec(skillCutInController.DoCutIn(actionResult.Skill, null, monster.Param.Element, 
                    sprite, pos.Large().MiddleCenter(), pos.Large().Size()));
            }
            else
            {
                var skillCutIn = GameObject.Instantiate(monsterSkillCutInPrefab) as GameObject;
                skillCutIn.transform.SetParent(becc.GetPlayerTeamBattleEffectController().transform, false);
                var skillCutInController = skillCutIn.GetComponent<MonsterSkillShortEffectController>();
                return EffectUtils.Exec(skillCutInController.DoCutIn(monster, actionResult.Skill,
                    enemySkillCutInSecond, enemySkillCutInWaitSecond));
            }
        }
 
        /// <summary>
        /// Enemies add nothing at chain or action begin, so these phases return empty sequences
        /// that callers can still compose.
        /// </summary>
        public override Effect Chain(ActionResult actionResult)
        {
            return EffectUtils.Seq();
        }

        //開始時
        public override Effect ActionBegin(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            return EffectUtils.Seq();
        }

        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
        {
            if (!isShow)
            {
                return EffectUtils.Seq();
            }
           // The three Action overloads differ only in which Reaction overload the creator calls
           // on each controller that DoEffect hands it.
           return DoAction(becc, abilityParameter, (l) => { return l.Reaction(becc, abilityParameter, attackResult); });
        }

        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            if (!isShow)
            {
                return EffectUtils.Seq();
            }
            return DoAction(becc, abilityParameter, (l) => { return l.Reaction(becc, abilityParameter, recoverResult); });
        }

        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            if (!isShow)
            {
                return EffectUtils.Seq();
            }
            return DoAction(becc, abilityParameter, (l) => { return l.Reaction(becc, abilityParameter, extraStatusChangeResult); });
        }

        //反応
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
        {
            if (!isShow)
            {
                return EffectUtils.Seq();
            }
            var effect = EffectUtils.Seq();
            // Only details whose target is this monster play here. For each hit, DoDamaged already
            // waits 0.4 s and the extra wait adds another 0.4 s, so two hits take about 1.6 s.
            foreach (var damageDetail in attackResult.DamageDetails)
            {
                if (damageDetail.Target == this.monster)
                {
                    effect.Add(EffectUtils.Exec(DoDamaged(damageDetail)));
                    effect.Add(EffectUtils.Wait(enemyMonsterDamagedEffectSecond));
                }
            }

            return effect;

        }

        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            if (!isShow)
            {
                return EffectUtils.Seq();
            }
            return EffectUtils.Seq(
                EffectUtils.Exec(enemyMonsterLifePointController.DoRecoveredEffect(recoverResult.Recover, enemyMonsterRecoverEffectSecond))
                );
        }

        /// <summary>
        /// A status change plays no reaction here; its visible part is shown in ReactionEnd.
        /// </summary>
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            return EffectUtils.Seq();
        }

        //反応終わり
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
        {
            var effect = EffectUtils.Seq();
            if (!isShow)
            {
                return effect;
            }
            // The gauge settle and death check are combined by Sync with DoAfter, which tells the
            // enemy team controller its status may have changed.
            effect.Add(EffectUtils.Exec(DoDamageEnded(becc)));
                       
            return EffectUtils.Sync(
                effect,
                EffectUtils.Exec(DoAfter(becc))
                );
        }

        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            return EffectUtils.Seq();
        }

        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            var effect = EffectUtils.Seq();
            if (!isShow)
            {
                return effect;
            }
            // Nothing is shown for a monster that is no longer alive.
            if (enemyMonsterController.GetMonster().IsAlive())
            {
                // Status information is skipped for abilities aimed at a whole team, that is
                // OtherTeam or SelfTeam.
                if (abilityParameter.Target != SkillParameter.Target.OtherTeam
                    && abilityParameter.Target != SkillParameter.Target.SelfTeam)
                {
                    effect.Add(ShowExtraStatusInformation(becc, extraStatusChangeResult));
                }

                // A stun loop starts only when none is held, so repeated status changes do not
                // stack loops.
                if (monster.IsStun() && stunEffect == null)
                {
                    effect.Add(EffectUtils.Exec(StartStunEffect()));
                }
            }
            return EffectUtils.Sync(
                effect,
                EffectUtils.Exec(DoAfter(becc))
                );
        }

        //行動終わり
        public override Effect ActionEnd(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            SequentialEffect effects = EffectUtils.Seq();

            // DoAfter is added even while hidden, unlike most other effects.
            effects.Add(EffectUtils.Exec(DoAfter(becc)));
            // Each poison entry applies a fixed attack with its ability's power and
            // defense-through flag, then appends that attack's Reaction and ReactionEnd effects.
            // IsAlive is checked per entry while the sequence is built, before any of the added
            // effects plays.
            if (monster.IsPoison())
            {
                monster.GetPoisonStatus().ForEach((l) =>
                {
                    if (this.monster.IsAlive())
                    {
                        var abilityParameter = l.AbilityParameter;
                        var attackResult = abilityParameter.TargetObject.ReceiveFixedAttack(monster, abilityParameter.Power, abilityParameter.IsDefenseThrough);

                        effects.Add(Reaction(becc, abilityParameter, attackResult));

                        var detail = ActionDetail.CreateForAttack(attackResult, abilityParameter);
                        effects.Add(ReactionEnd(becc, abilityParameter, detail.AttackResult));
                    }
                });
            }
            return effects;
        }

        /// <summary>
        /// Combines with Sync the base DoEffect, driven by the given reaction creator, and the
        /// monster image's 0.5 s attack motion.
        /// </summary>
        private Effect DoAction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, Func<BattleEffectController, Effect> effectCreator)
        {
            return EffectUtils.Sync(
                EffectUtils.Exec(DoEffect(becc, abilityParameter, ((l) => { return effectCreator(l); }), false)),
                EffectUtils.Exec(enemyMonsterImageController.DoAttackEffect(enemyAttackEffectSecond))
                );
        }

        /// <summary>
        /// Notifies the enemy team controller, then waits until the end of the frame.
        /// </summary>
        IEnumerator DoAfter(BattleEffectControllerContainer becc)
        {
            becc.GetEnemyTeamBattleEffectController().OnMayChangeStatus();
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// The image, text and gauge coroutines start without being awaited. The final 0.4 s wait
        /// matches the image and gauge durations, while the text keeps running to 0.8 s.
        /// </summary>
        IEnumerator DoDamaged(DamageDetail damageDetail)
        {
            StartCoroutine(enemyMonsterImageController.DoDamagedEffect(enemyMonsterDamagedEffectSecond, damageDetail.IsCritical));
            StartCoroutine(enemyMonsterDamagedTextController.DoEffect(damageDetail, enemyMonsterDamagedEffectSecond * 2));
            // Damage goes to the barrier only when the barrier is visible and no life damage was
            // dealt. For example, FinalDamage 120 with LifeDamage 0 drains the barrier by 120, but
            // LifeDamage 30 goes to the life gauge even while a barrier is shown.
            if (barrierLifePointController.IsVisible() && damageDetail.LifeDamage == 0)
            {
                StartCoroutine(barrierLifePointController.DoDamage((long)damageDetail.FinalDamage, enemyMonsterDamagedEffectSecond));
            }
            else
            {
                StartCoroutine(enemyMonsterLifePointController.DoDamage(damageDetail.LifeDamage, enemyMonsterDamagedEffectSecond));
            }
            yield return new WaitForSeconds(enemyMonsterDamagedEffectSecond);
        }

        IEnumerator DoDamageEnded(BattleEffectControllerContainer becc)
        {
            // Checked again because the coroutine body runs only when the effect plays, and isShow
            // may have changed by then.
            if (!isShow)
            {
                yield break;
            }
            StartCoroutine(enemyMonsterLifePointController.DoDamageEnded(enemyMonsterDamagedGaugeEffectSecond));
            yield return new WaitForSeconds(enemyMonsterDamagedGaugeEffectSecond);
            //死亡判定        
            if (!monster.IsAlive() && isShow)
            {
                isShow = false;
                enemyMonsterController.HideGameObjects(false);
                // The death effect is spawned at this object's position only when no instance is
                // held. The reference is cleared at the end of this branch, so a later death
                // spawns a new one.
                if (enemyDiedEffectObject == null)
                {               
                    enemyDiedEffectObject = GameObject.Instantiate(enemyDiedEffectPrefab, this.transform.position, this.transform.rotation) as GameObject;						
                }
                StartCoroutine(enemyMonsterImageController.DoDiedEffect(enemyMonsterDiedEffectSecond));
                yield return new WaitForSeconds(enemyMonsterDiedEffectSecond);

                // The drop coroutine is stepped inline, so this coroutine ends only after the
                // treasure animation's TotalTime has passed.
                Option<QuestMonsterDrop> drop = monster.GetDrop();
                if (drop.IsDefined())
                {
                    var wait = DropTreasure(drop.Get());
                    while (wait.MoveNext())
                    {
                        yield return wait.Current;
                    }
                }

                enemyMonsterImageController.ResetDiedEffect();
                enemyDiedEffectObject = null;       
                enemyMonsterController.HideGameObjects(true);
            }
        }

        IEnumerator DropTreasure(QuestMonsterDrop drop)
        {
            Vector3 parentPos = this.transform.position;
            // The chest lands a third of this rect's height below its position, scaled to world
            // units by lossyScale.y. For example, a height of 300 at scale 0.01 puts it 1 unit
            // lower.
            Vector3 targetPosition = new Vector3(parentPos.x, this.transform.position.y - this.rectTransform.sizeDelta.y  / 3 * this.transform.lossyScale.y ,this.transform.position.z);
            
            var treasureImage = BattleResourceManager.Instance.LoadTreasureBox(drop.monster.monster.rarity);
            var droppableTreasureController = InstantiateAsChild(droppableTreasurePrefab).GetComponent<DroppableTreasureController>();
            droppableTreasureController.Initialize(treasureImage, targetPosition);
            droppableTreasureController.Drop();

            var se = AudioResourceManager.Instance.ReadSE(SEKey.BattleTreasureDrop);
            AudioManager.PlayForSE(se);
            // Subscribers are notified right after the drop starts, before the wait.
            onDropTreasureHandler(drop);
            yield return new WaitForSeconds(droppableTreasureController.TotalTime);
        }

        //スタンエフェクト用のメソッド
        IEnumerator StartStunEffect()
        {
            stunEffect = StartCoroutine(ShowStunEffect());
            yield return null;
        }

        IEnumerator ShowStunEffect()
        {
            // Each cycle spawns the stun prefab as a child, plays the image's 0.5 s stun motion
            // inline, waits 2 s and destroys the prefab. The loop ends once the monster recovers
            // or dies, and then the handle is cleared.
            while (monster.IsStun() && monster.IsAlive())
            {
                GameObject prefab = InstantiateAsChild(stunEffectPrefab, this.transform.position, this.transform.rotation, false);
                var wait = enemyMonsterImageController.DoStunEffect(0.5f);
                while (wait.MoveNext())
                {
                    yield return wait.Current;
                }
                yield return new WaitForSeconds(2.0f);
                Destroy(prefab);
            }
            stunEffect = null;
        }

        /// <summary>
        /// Effects aimed at this enemy use its own position and are attached under it.
        /// </summary>
        protected override Vector3 GetTargetPosition(BattleEffectController ownerTargetController)
        {
            return this.gameObject.transform.position;
        }

        protected override void SetEffectParent(BattleEffectController ownerTargetController, GameObject effect)
        {
            this.gameObject.transform.AppendChild(effect.transform, false);
        }
    }
}
