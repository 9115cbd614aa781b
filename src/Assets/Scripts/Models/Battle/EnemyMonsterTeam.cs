/*
 * Makes a group of enemy battle monsters act as one battle object. Attacks, damage, recovery,
 * status grants and dispels sent to the team are passed to each living member, and the members'
 * results are collected into one result. The team also tracks which member normal attacks and
 * skills aim at. When the normal target dies, a new one is picked by lowest enemyPriority. The
 * constructor gives each member a reference back to this team, and the wave controller decides how
 * survival is judged on the last wave.
 */
using System.Collections.Generic;
using System.Linq;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle
{
    public class EnemyMonsterTeam : MonsterTeamBase<EnemyBattleMonster>
    {
        /// <summary>
        /// Current normal-attack target. It can be null when no member is alive, and
        /// GetCurrentNormalTarget refreshes it lazily.
        /// </summary>
        private EnemyBattleMonster currentNormalTarget;
        /// <summary>
        /// Current skill target. Unlike the normal target, it is never refreshed on its own, so it
        /// can stay null or point at a dead member.
        /// </summary>
        private EnemyBattleMonster currentSkillTarget;
        private BattleWaveController battleWaveController;

        public EnemyMonsterTeam(List<EnemyBattleMonster> monsters, BattleWaveController battleWaveController) : base(monsters)
        {
            this.battleWaveController = battleWaveController;
            // Runs after the base constructor, since the choice reads members through GetMonsters.
            // If every member is dead, the target starts as null.
            SetAnyNormalTarget();

            monsters.ForEach(l => l.SetEnemyMonsterTeam(this));
        }

        public override List<ExtraStatusAcceptable> Accept(ExistentExtraStatus extraStatus)
        {
            List<ExtraStatusAcceptable> result = new List<ExtraStatusAcceptable>();

            foreach (EnemyBattleMonster enemyBattleMonster in GetMonsters())
            {
                if (enemyBattleMonster.IsAlive())
                {
                    // Each living member gets its own copy of the parameter, aimed at that member,
                    // and its own ExistentExtraStatus. Effect counts therefore tick down per
                    // member instead of being shared.
                    Ability.AbilityParameter abilityParameter = Ability.AbilityParameters.Copy(extraStatus.AbilityParameter);
                    abilityParameter.TargetObject = enemyBattleMonster;
                    abilityParameter.Target = Entities.SkillParameter.Target.Other;

                    ExistentExtraStatus ex = ExistentExtraStatus.Create(abilityParameter, extraStatus.ExtraStatus, extraStatus.EffectCount);
                    enemyBattleMonster.Accept(ex);

                    // Only members that actually received the status are returned; dead members
                    // are left out.
                    result.Add(enemyBattleMonster);
                }
            }

            return result;
        }

        public override List<ExtraStatusAcceptable> Dispel(ExistentExtraStatus existentExtraStatus)
        {
            List<ExtraStatusAcceptable> result = new List<ExtraStatusAcceptable>();
            // Matching is on exact runtime type, so a derived status type does not match its base
            // type.
            System.Type t = existentExtraStatus.ExtraStatus.GetType();

            foreach (EnemyBattleMonster v in GetMonsters())
            {
                if (v.IsAlive())
                {
                    List<ExistentExtraStatus> target = v.GetEnableExtraStatus().Filter(e => e.ExtraStatus.GetType() == t);
                    foreach (ExistentExtraStatus ex in target)
                    {
                        v.Dispel(ex);

                        // A member that loses several matching statuses is still listed only once.
                        if (!result.Exists(l => l == v))
                        {
                            result.Add(v);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Removes every active status of exactly type t from living members. It returns the
        /// removed statuses, keeping one entry per group that the first kept entry's IsDuplicate
        /// treats as duplicates.
        /// </summary>
        public override List<ExistentExtraStatus> DispelByType(System.Type t)
        {
            List<ExistentExtraStatus> result = new List<ExistentExtraStatus>();

            foreach (EnemyBattleMonster v in GetMonsters())
            {
                if (v.IsAlive())
                {
                    List<ExistentExtraStatus> target = v.GetEnableExtraStatus().Filter(e => e.ExtraStatus.GetType() == t);
                    foreach (ExistentExtraStatus ex in target)
                    {
                        v.Dispel(ex);

                        if (!result.Exists(l => l.ExtraStatus.IsDuplicate(ex.ExtraStatus)))
                        {
                            result.Add(ex);
                        }
                    }
                }
            }

            return result;
        }

        public override bool IsAlive()
        {
            if (battleWaveController.IsLastWave())
            {
                // On the last wave, members with isBossOption are ignored when a boss option
                // exists. For example, if the boss option is still alive but every other member is
                // dead, the team counts as not alive.
                bool hasBoss = GetMonsters().Exists(m => m.isBossOption);
                if (hasBoss)
                {
                    return GetMonsters().Filter(m => !m.isBossOption).Exists(m => m.IsAlive());
                }
                else
                {
                    return GetMonsters().Exists(m => m.IsAlive());
                }
            }
            else
            {
                return GetMonsters().Exists(m => m.IsAlive());
            }
        }

        /// <summary>
        /// Each living member takes the same attackInfo, and every member's outcome is added into
        /// one AttackResult.
        /// </summary>
        public override AttackResult ReceiveAttack(BattleObject attacker, AttackInfo attackInfo)
        {
            AttackResult result = new AttackResult();
            foreach (EnemyBattleMonster m in GetMonsters())
            {
                if (m.IsAlive())
                {
                    result.Add(m.ReceiveAttack(attacker, attackInfo));
                }
            }

            return result;
        }

        public override AttackResult ReceiveFixedAttack(BattleObject attacker, int power, bool isDefenseThrough)
        {
            AttackResult result = new AttackResult();

            foreach (EnemyBattleMonster m in GetMonsters())
            {
                if (m.IsAlive())
                {
                    result.Add(m.ReceiveFixedAttack(attacker, power, isDefenseThrough));
                }
            }

            return result;
        }


        public override AttackResult ReceiveRatioAttack(BattleObject attacker, Rate rate, bool isDefenseThrough)
        {
            AttackResult result = new AttackResult();

            foreach (EnemyBattleMonster m in GetMonsters())
            {
                if (m.IsAlive())
                {
                    result.Add(m.ReceiveRatioAttack(attacker, rate, isDefenseThrough));
                }
            }

            return result;
        }

        public override void ReceiveDamage(BattleObject attacker, int damage)
        {
            foreach (EnemyBattleMonster m in GetMonsters())
            {
                if (m.IsAlive())
                {
                    m.ReceiveDamage(attacker, damage);
                }
            }
        }

        public override RecoverResult ReceiveRecover(BattleObject target, RecoverPower recoverPower)
        {
            List<BattleMonster> monsters = new List<BattleMonster>();
            foreach (EnemyBattleMonster m in GetMonsters())
            {
                if (m.IsAlive())
                {
                    m.ReceiveRecover(target, recoverPower);
                    monsters.Add(m);
                }
            }

            // The reported total is the sum of recoverPower's values and does not depend on how
            // many members were healed.
            int totalRecoverPower = recoverPower.GetRecoverPower().Sum();
            return new RecoverResult(totalRecoverPower, monsters);
        }

        public override BattleMonsterParameter GetParameter()
        {
            // The team has no parameter set of its own, so callers must read a member's parameters
            // instead.
            throw new System.InvalidProgramException("Call EnemyMonsterTeam#GetParameter()");
        }

        public void SetNormalTarget(BattleMonster target)
        {
            // Only an actual member can become the target; any other object throws.
            EnemyBattleMonster src = GetMonsters().Find(m => m == target);
            if (src != null)
            {
                currentNormalTarget = src;
            }
            else
            {
                throw new System.InvalidProgramException("target is not member " + target);
            }
        }

        public void SetAnyNormalTarget()
        {
            // OrderBy is stable, so members with equal enemyPriority keep their list order. The
            // first living one wins, and the target is null if all are dead.
            List<EnemyBattleMonster> sorted = GetMonsters().OrderBy(l => l.enemyPriority).ToList();
            currentNormalTarget = sorted.Find(l => l.IsAlive());
        }

        public EnemyBattleMonster GetCurrentNormalTarget()
        {
            // Re-picks lazily when the stored target is missing or has died. The result is still
            // null when no member is alive.
            if (currentNormalTarget == null || !currentNormalTarget.IsAlive())
            {
                SetAnyNormalTarget();
            }

            return currentNormalTarget;
        }

        public void SetSkillTarget(BattleMonster target)
        {
            EnemyBattleMonster src = GetMonsters().Find(m => m == target);
            if (src != null)
            {
                currentSkillTarget = src;
            }
            else
            {
                throw new System.InvalidProgramException("target is not member " + target);
            }
        }

        public void SetAnySkillTarget()
        {
            // Unlike SetAnyNormalTarget, this ignores enemyPriority and takes the first living
            // member in list order.
            currentSkillTarget = GetMonsters().Find(m => m.IsAlive());
        }

        public EnemyBattleMonster GetCurrentSkillTarget()
        {
            return currentSkillTarget;
        }

        public override bool HasCritical()
        {
            return false;
        }

        public override Option<BattleObject> GetTeam()
        {
            return new None<BattleObject>();
        }
    }
}
