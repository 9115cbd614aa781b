/*
 * Carries out one monster's turn and turns it into an ActionResult. Execute returns an empty
 * result when the action is empty or the client cannot act, and otherwise sends it either to a
 * skill path or to a plain-attack path. Both paths resolve a target, build AbilityParameters, run
 * an AbilityCommand from AbilityCommandCreator and append each returned detail to the result.
 * GetTarget maps a skill's declared target kind to an actual BattleObject and can also swap in a
 * different kind, which then drives how the parameters are built.
 */
using JsonFx.Json;
using System.Collections.Generic;
using UniRx;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Battle.Status;

namespace Selririx.Moefan.Models.Battle {

    public class BattleMonsterActionExecutor {

        /// <summary>
        /// The checks run in a fixed order: an empty action yields an empty result with no client,
        /// a client that is stunned, asleep or bound (CanAction) yields an empty result with that
        /// client, and only then is a skill chosen over a normal attack.
        /// </summary>
        public ActionResult Execute(BattleMonsterAction action) {
            if (action.IsEmpty()) {
                return ActionResult.CreateEmpty(null, action);
            }

            if (!action.Client.CanAction()) {
                return ActionResult.CreateEmpty(action.Client, action);
            }

            if (action.IsUseSkill()) {
                return SkillAction(action);
            }

            return AttackAction(action);
        }

        /// <summary>
        /// Runs in two passes. The first pass resolves a command and an initial target for every
        /// skill parameter before any of them runs, so those targets are chosen against the battle
        /// state as it was before the skill began.
        /// </summary>
        private ActionResult SkillAction(BattleMonsterAction action) {
            var result = ActionResult.Create(action.Client, action);

            var parameters = action.BattleSkill.Skill.skillParameters;
            var tList = new List<Tuple<AbilityCommand, BattleObject, SkillParameter, SkillParameter.Target>>();

            foreach (var p in parameters) {
                var ability = p.GetAbility();
                var t = AbilityCommandCreator.Create(ability);

                var target = GetTarget(action, ability, p.GetTarget());                
                tList.Add(new Tuple<AbilityCommand, BattleObject, SkillParameter, SkillParameter.Target>(t, target.Item1, p, target.Item2));
            }

            var prevTarget = (BattleObject)null;
            foreach (var tTuple in tList) {
                var t = tTuple.Item1;
                var target = tTuple.Item2;
                var parameter = tTuple.Item3;
                var targetKind = tTuple.Item4;

                // An actionCount of 0 is treated as a single hit. For example, actionCount 3 runs
                // the command three times, and each run adds its own detail.
                var count = parameter.actionCount;
                if (count == 0) count = 1;
                for (int i = 0; i < count; i++) {
                    // Only OtherRandom targets are rolled again on repeats after the first.
                    // prevTarget goes in as the fallback for when no random candidate is left, and
                    // it carries over from the previous parameter as well.
                    if (i > 0 && targetKind == SkillParameter.Target.OtherRandom) {
                        target = GetTarget(action, parameter.GetAbility(), targetKind, prevTarget).Item1;
                    }

                    var attackPower = AbilityParameters.CreateFromSkillParameter(action.Client, parameter, target, targetKind);

                    // A chain bonus is looked up by the ability's type and is set only when the
                    // chain defines one for that type; otherwise the Bonus from
                    // CreateFromSkillParameter stays as it is.
                    if (action.UseChainSkill()) {
                        var abilityType = AbilityTypes.GetAbilityType(parameter.GetAbility());
                        var bonus = action.ChainSkill.GetChainBonus(abilityType);
                        if (bonus.IsDefined()) {
                            attackPower.Bonus = bonus.Get();
                        }
                    }

                    var detail = t.Execute(action, attackPower);
                    detail.AbilityParameter = attackPower;

                    result.AddActionDetail(detail);
                    prevTarget = target;
                }
            }

            return result;
        }

        /// <summary>
        /// A normal attack always uses the Attack ability with the client's own element. An
        /// explicit target wins. Otherwise a player monster hits the enemy team's current normal
        /// target, an enemy monster hits the whole opposing team object, and any other client type
        /// throws.
        /// </summary>
        private ActionResult AttackAction(BattleMonsterAction action) {
            var result = ActionResult.Create(action.Client, action);

            var t = AbilityCommandCreator.Create(SkillParameter.Ability.Attack);

            var target = (BattleObject)null;
            if (action.ExistsTarget()) {
                target = action.Target;
            }else if (action.Client is PlayerBattleMonster) {
                target = (action.OtherTeam as EnemyMonsterTeam).GetCurrentNormalTarget();
            }else if (action.Client is EnemyBattleMonster) {
                target = action.OtherTeam;
            }else {
                throw new System.InvalidOperationException("AttackAction target not found.");
            }

            var attackPower = AbilityParameters.CreateForAttack(action.Client, action.Client.Param.Element, target);
            var detail = t.Execute(action, attackPower);
            detail.AbilityParameter = attackPower;

            result.AddActionDetail(detail);

            return result;
        }

        /// <summary>
        /// Returns the chosen object together with the target kind to use. The kind can differ from
        /// the requested one: Self becomes SelfTeam and Other can become OtherTeam, and callers
        /// pass that returned kind on into AbilityParameters.
        /// </summary>
        private Tuple<BattleObject, SkillParameter.Target> GetTarget(BattleMonsterAction action, SkillParameter.Ability ability, SkillParameter.Target target, BattleObject prev = null) {
            switch (target) {
                case SkillParameter.Target.Self:
                    // A player monster's Self skill is redirected to its whole team, except for
                    // Bind, which stays on the caster itself.
                    if(action.Client.IsPlayer() && ability != SkillParameter.Ability.Bind) {
                        return new Tuple<BattleObject, SkillParameter.Target>(action.SelfTeam, SkillParameter.Target.SelfTeam);
                    }
                    return new Tuple<BattleObject, SkillParameter.Target>(action.Client, target);

                case SkillParameter.Target.Other:
                    if (action.ExistsTarget()) {
                        return new Tuple<BattleObject, SkillParameter.Target>(action.Target, target);
                    }else if (action.OtherTeam is EnemyMonsterTeam) {
                        var team = action.OtherTeam as EnemyMonsterTeam;
                        return new Tuple<BattleObject, SkillParameter.Target>(team.GetCurrentNormalTarget(), target);
                    } else if (action.OtherTeam is PlayerMonsterTeam) {
                        return new Tuple<BattleObject, SkillParameter.Target>(action.OtherTeam, SkillParameter.Target.OtherTeam);
                    }
                    return null;

                case SkillParameter.Target.SelfTeam:
                    return new Tuple<BattleObject, SkillParameter.Target>(action.SelfTeam, target);

                case SkillParameter.Target.OtherTeam:
                    return new Tuple<BattleObject, SkillParameter.Target>(action.OtherTeam, target);

                // UnityEngine.Random.Range with ints excludes the upper bound, so each living
                // candidate is equally likely; for example, with 3 candidates the index is 0, 1 or
                // 2.
                case SkillParameter.Target.OtherRandom:
                    if (action.OtherTeam is EnemyMonsterTeam) {
                        var team = action.OtherTeam as EnemyMonsterTeam;
                        var targets = team.GetMonsters().Filter(l => l.IsAlive());
                        if (targets.Count > 0) {
                            var index = UnityEngine.Random.Range(0, targets.Count);
                            return new Tuple<BattleObject, SkillParameter.Target>(targets[index], target);
                        } else {
                            if (prev != null) {
                                return new Tuple<BattleObject, SkillParameter.Target>(prev, target);
                            }
                            return new Tuple<BattleObject, SkillParameter.Target>(team.GetCurrentNormalTarget(), target);
                        }
                    }else if (action.OtherTeam is PlayerMonsterTeam) {
                        var team = action.OtherTeam as PlayerMonsterTeam;
                        // Against the player team, living monsters that are not bound are
                        // preferred. Only when every living one is bound does the pick fall back
                        // to any living monster, and if none are alive the previous target is
                        // reused.
                        var targets = team.GetMonsters().Filter(l => l.IsAlive() && !l.IsBind());
                        if(targets.Count > 0) {
                            var index = UnityEngine.Random.Range(0, targets.Count);
                            return new Tuple<BattleObject, SkillParameter.Target>(targets[index], target);
                        }else {
                            targets = team.GetMonsters().Filter(l => l.IsAlive());
                            if (targets.Count == 0 && prev != null) {
                                return new Tuple<BattleObject, SkillParameter.Target>(prev, target);
                            }
                            var index2 = UnityEngine.Random.Range(0, targets.Count);
                            return new Tuple<BattleObject, SkillParameter.Target>(targets[index2], target);
                        }
                    }
                    return null;
            }

            return null;
        }
    }
}
