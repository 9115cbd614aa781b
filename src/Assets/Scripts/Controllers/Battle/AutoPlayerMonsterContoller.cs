/*
 * Decides skill use and target choice for one player monster in battle. The constructor hooks the
 * monster's target-select event, so that in auto mode the enemy the player has selected as normal
 * target, or else one found by ThinkTarget, becomes the target. Each public Think* method first
 * checks CanThink. It then takes the first usable skill with one kind of ability, found through
 * HasAbility, and tests the battle state. It returns true only after UseSkill has handed that
 * skill to the team's skill controller. In what order the Think* methods are tried is left to
 * callers.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UniLinq;

namespace Selririx.Moefan.Controllers.Battle
{
    /// <summary>
    /// PlayerMonserContollerのイベントの受け口になるクラス
    /// 「ターゲットの選択」のフェーズの時にも大量に呼ばれる
    /// </summary>
    public class AutoPlayerMonsterContoller
    {

        /// <summary>
        /// Set once in the constructor and read by every decision method; nothing in this class
        /// reassigns them.
        /// </summary>
        private PlayerMonsterController playerMonsterController;
        private PlayerTeamController playerTeamController;
        private EnemyTeamController enemyTeamContoller;

        /// <summary>
        /// Defaults to false, so OnTargetSelect picks nothing until SetAutoMode(true) is called.
        /// </summary>
        private bool isAutoMode;

        /**
        * コンストラクタ
        * この値は切り替わらないとする
        */
        public AutoPlayerMonsterContoller(
            PlayerMonsterController playerMonsterController,
            PlayerTeamController playerTeamController,
            EnemyTeamController enemyTeamContoller)
        {
            this.playerMonsterController = playerMonsterController;
            this.playerTeamController = playerTeamController;
            this.enemyTeamContoller = enemyTeamContoller;
            // Subscribes to the event of the monster returned at construction time; this class
            // never unsubscribes.
            playerMonsterController.GetMonster().onTargetSelect += this.OnTargetSelect;
        }

        /**
        * 自動モードを設定する。
        * フォアグラウンドで行っているオート戦闘（デフォルト）と
        * バックグラウンドで行ったオート戦闘（アプリを終了したらリザルトまで行きたい時、もしくは全自動機能）を切り替える
        */
        public void SetAutoMode(bool isAutoMode)
        {
            this.isAutoMode = isAutoMode;
        }

        /**
        * ターゲットの選択が行われた場合のイベント
        */
        private BattleMonster OnTargetSelect(BattleMonster battleMonster)
        {
            if (isAutoMode)
            {

                // An enemy the player has already picked as normal target wins over the automatic
                // choice.
                BattleMonster enemyMonster = enemyTeamContoller.GetSelectedNormalTargetMonster();
                if (enemyMonster != null)
                {
                    return enemyMonster;
                }

                // ターゲットが選択させているときは、ターゲットを自動で変更することにした。
                // とりあえず、別の属性で一番体力のすくない人にターゲットを移すことにする。
                return ThinkTarget(battleMonster.Param.Element);


            }
            else
            {
                // Outside auto mode no target is chosen here.
                return null;
            }
        }



        /**
         * 回復を行う
         */
        public bool ThinkHeal()
        {
            if (!CanThink())
            {
                return false;
            }

            PlayerBattleMonster playerMonster = playerMonsterController.GetMonster();
            PlayerMonsterTeam playerTeam = playerTeamController.GetPlayerTeam();
            EnemyMonsterTeam enemyTeam = enemyTeamContoller.GetEnemyTeam();

            List<BattleSkill> playerSkillList = playerMonsterController.GetMonster().Skills;



            // FindOption returns the first match in list order, so when several heal skills are
            // usable only the earliest one is judged.
            Option<BattleSkill> skillOp = playerSkillList.FindOption(l => l.CanUse() && HasHeal(l.Skill));
            if (skillOp.IsDefined())
            {
                BattleSkill skill = skillOp.Get();
                int curePoint = 0;
                // Adds up every parameter of the skill, not only the heal ones, each converted
                // from its power rate against the monster's CurePower.
                skill.Skill.skillParameters.ForEach(l =>
                {
                    curePoint += new Rate(l.power).convert(playerMonster.Param.CurePower);
                });

                // The cast to long comes before the subtraction. Example: max 1000 and life 700
                // give a loss of 300; a cure of 250 heals now, but a cure of 400 falls through to
                // the ratio check.
                long loss = (long)playerTeam.MaxLifePoint - playerTeam.LifePoint;
                if (loss >= curePoint)
                {
                    // 欠損が回復量を上回った回復する
                    UseSkill(skill);
                    return true;
                }
                else
                {
                    // 回復魔法を使わなかった場合のHP比率
                    float ratio = (float)playerTeam.LifePoint / playerTeam.MaxLifePoint;
                    // Heals even when part of the cure would be wasted once life is at or below 15
                    // %, e.g. 150 of 1000 gives 0.15 and heals, while 700 of 1000 gives 0.7 and
                    // does not.
                    if (ratio <= 0.15f)
                    {
                        // ピンチな場合はスキルを使用する
                        UseSkill(skill);
                        return true;
                    }
                }
            }
            return false;
        }

        /**
         * 敵スキルの解除を行う
         */
        public bool ThinkDispelDebuff()
        {
            if (!CanThink())
            {
                return false;
            }

            PlayerBattleMonster playerMonster = playerMonsterController.GetMonster();
            PlayerMonsterTeam playerTeam = playerTeamController.GetPlayerTeam();
            EnemyMonsterTeam enemyTeam = enemyTeamContoller.GetEnemyTeam();

            List<BattleSkill> playerSkillList = playerMonsterController.GetMonster().Skills;
            Option<BattleSkill> skillOp = playerSkillList.FindOption(l => l.CanUse() && HasDispelDebuff(l.Skill));
            if (skillOp.IsDefined())
            {
                BattleSkill skill = skillOp.Get();

                // The skill is used when at least one enabled extra status on the player team
                // counts as a dispellable debuff.
                bool exists = playerTeam.GetEnableExtraStatus().Exists(l =>
                    DispelExtraStatusCommand.CanDispel(AbilityType.Debuff, l.ExtraStatus.GetType()));

                if (exists)
                {
                    UseSkill(skill);
                    return true;
                }

            }
            return false;
        }

        /**
         * 強化スキルの解除を行う
         */
        public bool ThinkDispelBuff()
        {
            if (!CanThink())
            {
                return false;
            }

            PlayerBattleMonster playerMonster = playerMonsterController.GetMonster();
            PlayerMonsterTeam playerTeam = playerTeamController.GetPlayerTeam();
            EnemyMonsterTeam enemyTeam = enemyTeamContoller.GetEnemyTeam();

            List<BattleSkill> playerSkillList = playerMonsterController.GetMonster().Skills;
            Option<BattleSkill> skillOp = playerSkillList.FindOption(l => l.CanUse() && HasDispelBuff(l.Skill));
            if (skillOp.IsDefined())
            {
                BattleSkill skill = skillOp.Get();

                // Only living enemies are checked; one dispellable buff on any of them is enough.
                List<EnemyBattleMonster> enemyMonsterList = enemyTeam.GetMonsters().Filter(l => l.IsAlive());
                bool exists = enemyMonsterList.Exists(l =>
                    l.GetEnableExtraStatus().Exists(ll =>
                        DispelExtraStatusCommand.CanDispel(AbilityType.Buff, ll.ExtraStatus.GetType())));

                if (exists)
                {
                    UseSkill(skill);
                    return true;
                }

            }
            return false;
        }

        /**
         * 敵の弱化を行う
         */
        public bool ThinkDebuff()
        {
            if (!CanThink())
            {
                return false;
            }

            PlayerBattleMonster playerMonster = playerMonsterController.GetMonster();
            PlayerMonsterTeam playerTeam = playerTeamController.GetPlayerTeam();
            EnemyMonsterTeam enemyTeam = enemyTeamContoller.GetEnemyTeam();

            List<BattleSkill> playerSkillList = playerMonsterController.GetMonster().Skills;
            Option<BattleSkill> skillOp = playerSkillList.FindOption(l => l.CanUse() && HasDebuff(l.Skill));
            if (skillOp.IsDefined())
            {
                BattleSkill skill = skillOp.Get();


                // 気絶スキルのみで使用している場合は、気絶耐性の有無で使用を判定する
                bool isStunSkill = skill.Skill.skillParameters.Exists(
                    l => l.GetAbility() == SkillParameter.Ability.Stun);


                // Drops living enemies that would resist: those with ResistStunStatus for stun
                // skills, otherwise those with ResistDebuffStatus.
                List<EnemyBattleMonster> enemyMonsterList = enemyTeam.GetMonsters()
                    .Filter(l => l.IsAlive())
                    .FilterNot(l =>
                        isStunSkill ?
                        l.GetEnableExtraStatus().Exists(ll => ll.ExtraStatus == typeof(ResistStunStatus)) :
                        l.GetEnableExtraStatus().Exists(ll => ll.ExtraStatus == typeof(ResistDebuffStatus)));

                if (skill.Skill.NeedTarget())
                {
                    // A targeted skill goes to the remaining enemy with the highest AttackPower;
                    // UseSkill may still swap it for the player's selected target.
                    Option<EnemyBattleMonster> targetMonsterOp = enemyMonsterList.
                      OrderByDescending(l => l.Param.AttackPower).ToList().
                      FirstOption();
                    if (targetMonsterOp.IsDefined())
                    {

                        EnemyBattleMonster targetMonster = targetMonsterOp.Get();
                        UseSkill(skill, targetMonster);
                        return true;
                    }
                }
                else
                {
                    // An untargeted skill is used once at least one enemy remains without the
                    // matching resistance.
                    if (enemyMonsterList.Count > 0)
                    {
                        UseSkill(skill);
                        return true;
                    }
                }
            }
            return false;



        }

        /**
         * 味方の強化を行う
         */
        public bool ThinkBuff()
        {
            if (!CanThink())
            {
                return false;
            }

            PlayerBattleMonster playerMonster = playerMonsterController.GetMonster();
            PlayerMonsterTeam playerTeam = playerTeamController.GetPlayerTeam();
            EnemyMonsterTeam enemyTeam = enemyTeamContoller.GetEnemyTeam();

            List<BattleSkill> playerSkillList = playerMonsterController.GetMonster().Skills;
            Option<BattleSkill> skillOp = playerSkillList.FindOption(l => l.CanUse() && HasBuff(l.Skill));
            if (skillOp.IsDefined())
            {
                BattleSkill skill = skillOp.Get();

                List<ExistentExtraStatus> extraStatusList = playerTeam.GetEnableExtraStatus();

                // For each Buff parameter, looks on the team for an enabled status with the same
                // ability and element; non-buff parameters always pass.
                bool canUse = skill.Skill.skillParameters.TrueForAll(l =>
                {
                    bool isBuff = AbilityTypes.GetAbilityType(l.GetAbility()) == AbilityType.Buff;
                    return !isBuff || extraStatusList.Exists(ll => l.GetAbility() == ll.AbilityParameter.Ability && l.GetElement() == ll.AbilityParameter.Element);
                });
                // The skill is cast only when at least one of its buffs is not already active.
                // Example: with buffs X and Y where only X is active, canUse is false and the
                // skill is used.
                if (!canUse)
                {
                    UseSkill(skill);
                    return true;
                }

            }
            return false;
        }

        /**
         * 攻撃を行う
         */
        public bool ThinkAttack()
        {
            if (!CanThink())
            {
                return false;
            }

            PlayerBattleMonster playerMonster = playerMonsterController.GetMonster();
            PlayerMonsterTeam playerTeam = playerTeamController.GetPlayerTeam();
            EnemyMonsterTeam enemyTeam = enemyTeamContoller.GetEnemyTeam();

            List<BattleSkill> playerSkillList = playerMonsterController.GetMonster().Skills;
            Option<BattleSkill> skillOp = playerSkillList.FindOption(l => l.CanUse() && HasAttack(l.Skill));
            if (skillOp.IsDefined())
            {
                BattleSkill skill = skillOp.Get();
                if (skill.Skill.NeedTarget())
                {
                    // 強化スキルで属性を見て、敵モンスターの選択
                    // そのスキルが存在する要素を取得
                    Option<String> elementOp = skill.Skill.skillParameters.
                        Filter(l => AbilityTypes.GetAbilityType(l.GetAbility()) == AbilityType.Attack).
                        Map(l => l.element).
                        FirstOption();

                    if (elementOp.IsDefined())
                    {
                        Element element = Elements.GetElement(elementOp.Get());
                        // CanThink has already required a living enemy, so ThinkTarget returns one
                        // here.
                        BattleMonster targetMonster = ThinkTarget(element);
                        UseSkill(skill, targetMonster);
                        return true;
                    }
                }
                else
                {
                    // 攻撃対象を指定しないスキルです
                    UseSkill(skill);
                    return true;
                }
            }

            return false;
        }

        /**
        * 自動思考のターゲットのための思考です。
        */
        private BattleMonster ThinkTarget(Element element)
        {

            EnemyMonsterTeam enemyTeam = enemyTeamContoller.GetEnemyTeam();

            // Sorting by current life before dropping dead enemies makes every
            // FirstOption/FindOption below pick the lowest-life candidate.
            List<EnemyBattleMonster> enemyBattleMonsterList = enemyTeam.GetMonsters().
                OrderBy(l => l.CurrentLifePoint).ToList().
                Where(l => l.IsAlive()).ToList();

            // First choice: an enemy whose element the attack element is enhanced against.
            // Example: with living enemies at 50, 120 and 300 life, if only the 300-life one
            // passes IsEnhanced, it is chosen over the 50-life one.
            Option<EnemyBattleMonster> targetMonsterOp = enemyBattleMonsterList.FindOption(
                l => Elements.IsEnhanced(element, l.Param.Element));
            if (!targetMonsterOp.IsDefined())
            {
                // Second choice: the weakest enemy the element is not weakened against; last
                // resort: the weakest living enemy.
                targetMonsterOp = enemyBattleMonsterList.FilterNot(l => Elements.IsWeaken(element, l.Param.Element)).FirstOption();
                if (!targetMonsterOp.IsDefined())
                {
                    targetMonsterOp = enemyBattleMonsterList.FirstOption();
                }
            }


            if (targetMonsterOp.IsDefined())
            {
                EnemyBattleMonster targetMonster = targetMonsterOp.Get();
                return targetMonster;
            }

            // Reached only when no enemy is alive.
            return null;


        }

        /// <summary>
        /// Gate shared by every Think* method: no skill is chosen while the controller is penalized
        /// or the monster is bound, or when no enemy is alive.
        /// </summary>
        private bool CanThink()
        {

            PlayerBattleMonster playerMonster = playerMonsterController.GetMonster();
            EnemyMonsterTeam enemyTeam = enemyTeamContoller.GetEnemyTeam();



            // 誘発中はスキル思考は行わない
            if (playerMonsterController.IsPenalized || playerMonster.IsBind())
            {
                return false;
            }

            // 敵がいなければ何もしない
            if (!enemyTeam.GetMonsters().Exists(l => l.IsAlive()))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Only when a target is given does the player's selected normal target replace it;
        /// untargeted skills keep a null target.
        /// </summary>
        private void UseSkill(BattleSkill skill, BattleMonster target = null)
        {
            PlayerBattleMonster playerMonster = playerMonsterController.GetMonster();

            if (target != null)
            {
                BattleMonster enemyMonster = enemyTeamContoller.GetSelectedNormalTargetMonster();
                if (enemyMonster != null)
                {
                    target = enemyMonster;
                }
            }
            // All automatic skill use is funnelled through the team-wide skill controller with the
            // acting monster.
            playerTeamController.playerAllSkillController.UseSkill(skill, playerMonster, target);
        }


        /// <summary>
        /// Heal, DispelDebuff and Buff look only at self-targeted parameters; DispelBuff, Debuff
        /// and Attack look only at the others.
        /// </summary>
        private bool HasHeal(UserSkill userSkill)
        {
            return this.HasAbility(userSkill, false, AbilityType.Heal);
        }

        private bool HasDispelBuff(UserSkill userSkill)
        {
            return this.HasAbility(userSkill, true, AbilityType.DispelBuff);
        }

        private bool HasDispelDebuff(UserSkill userSkill)
        {
            return this.HasAbility(userSkill, false, AbilityType.DispelDebuff);
        }

        private bool HasBuff(UserSkill userSkill)
        {
            return this.HasAbility(userSkill, false, AbilityType.Buff);
        }

        private bool HasDebuff(UserSkill userSkill)
        {
            return this.HasAbility(userSkill, true, AbilityType.Debuff);
        }

        private bool HasAttack(UserSkill userSkill)
        {
            return this.HasAbility(userSkill, true, AbilityType.Attack);
        }


        /// <summary>
        /// True when any parameter matches both the target side chosen by forOtherTeam and the
        /// ability type; an empty parameter list gives false.
        /// </summary>
        private bool HasAbility(UserSkill userSkill, bool forOtherTeam, AbilityType abilityType)
        {
            return userSkill.skillParameters.Exists(
                delegate(SkillParameter ll)
                {
                    bool isMatch = false;
                    if (forOtherTeam)
                    {
                        isMatch = !ll.IsSelfTarget();
                    }
                    else
                    {
                        isMatch = ll.IsSelfTarget();
                    }
                    return isMatch && AbilityTypes.GetAbilityType(ll.GetAbility()) == abilityType;
                });
        }


    }

}
