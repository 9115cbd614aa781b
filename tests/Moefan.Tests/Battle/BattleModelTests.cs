/*
 * Tests that drive the battle model directly, without the battle screen. The helpers build user
 * monsters, enemy quest monsters, skills and teams whose stats have equal minimum and maximum, so
 * the values do not depend on a level roll. Run hands one action to a BattleService and takes back
 * the ActionResult it reports through onActionAfter. Every fact that runs a battle calls
 * EngineHost.Reset first and builds its own teams, so no state carries from one fact to the next.
 * Expected works out damage from the flags a DamageDetail reports, so the checks hold whichever
 * critical or element case happened.
 */
using System;
using System.Collections.Generic;
using Selririx;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
    // The battle model as the battle screen drives it: teams built from user and quest monsters, each action
    // run through BattleService (BattleMonsterActionExecutor with both teams set, then the action's after-handlers).
    public class BattleModelTests
    {
        /// <summary>
        /// Each stat's minimum and maximum are set to the same value, so any level scaling between
        /// them gives that one number. The id is used for both the Monster and the UserMonster.
        /// Skill level, monster level and love level are all 1, and only skill1 is set.
        /// </summary>
        static UserMonster NewUserMonster(long id, string element, long life, long attack, long cure, long defense, Skill skill1, long speed = 100)
        {
            var monster = new Monster();
            monster.id = id;
            monster.name = "monster" + id;
            monster.category = "Normal";
            monster.element = element;
            monster.minLifePoint = monster.maxLifePoint = life;
            monster.minAttackPower = monster.maxAttackPower = attack;
            monster.minCurePower = monster.maxCurePower = cure;
            monster.minSpeed = monster.maxSpeed = speed;
            monster.defensePower = defense;
            monster.skill1 = skill1;
            var userMonster = new UserMonster();
            userMonster.id = id;
            userMonster.level = 1;
            userMonster.skill1Level = 1;
            userMonster.monster = monster;
            userMonster.currentLoveLevel = new MonsterLoveLevel();
            userMonster.currentLoveLevel.level = 1;
            return userMonster;
        }

        /// <summary>
        /// Holds only a level-1 entry, which matches the level 1 that NewUserMonster sets.
        /// </summary>
        static MonsterParameter OneLevel()
        {
            var parameter = new MonsterParameter();
            parameter.levels = new List<MonsterLevel> { new MonsterLevel() };
            parameter.levels[0].level = 1;
            return parameter;
        }

        /// <summary>
        /// The ability and target names go into the first skill parameter. The only SkillLevel is
        /// level 1 with no power1 set, so the skill's power is the given power until a test adds a
        /// higher level.
        /// </summary>
        static Skill NewSkill(string ability, string target, int power, int duration)
        {
            var parameter = new SkillParameter();
            parameter.ability = ability;
            parameter.target = target;
            parameter.power = power;
            parameter.duration = duration;
            var level = new SkillLevel();
            level.level = 1;
            var skill = new Skill();
            skill.id = 1;
            skill.name = ability;
            skill.iconPattern = "1";
            skill.skillParameter1 = parameter;
            skill.levels = new List<SkillLevel> { level };
            return skill;
        }

        /// <summary>
        /// Always uses id 1, defense 0 and the default speed 100.
        /// </summary>
        static PlayerBattleMonster Player(string element, long life, long attack, long cure, Skill skill1 = null)
        {
            return new PlayerBattleMonster(new WrappedUserMonster(NewUserMonster(1, element, life, attack, cure, 0, skill1), OneLevel()));
        }

        /// <summary>
        /// The priority comes from the id, and cure is 0. The enemy has no skill and an empty
        /// strategy list.
        /// </summary>
        static EnemyBattleMonster Enemy(long id, string element, long life, long attack, long defense, long speed = 100)
        {
            var questMonster = new QuestMonster();
            questMonster.priority = (int)id;
            questMonster.monster = NewUserMonster(id, element, life, attack, 0, defense, null, speed);
            questMonster.strategies = new List<QuestMonsterStrategy>();
            return new EnemyBattleMonster(questMonster, OneLevel());
        }

        /// <summary>
        /// rotationOrder and weight are fixed at 1; the threshold, kind and value come from the
        /// caller.
        /// </summary>
        static QuestMonsterStrategy Strategy(int threshold, string kind, int value)
        {
            var strategy = new QuestMonsterStrategy();
            strategy.threshold = threshold;
            strategy.rotationOrder = 1;
            strategy.weight = 1;
            strategy.kind = kind;
            strategy.value = value;
            return strategy;
        }

        static EnemyMonsterTeam EnemyTeam(params EnemyBattleMonster[] enemies)
        {
            // The team is given a wave controller on a new GameObject, initialized before the team
            // takes it.
            var wave = new GameObject("wave").AddComponent<BattleWaveController>();
            wave.Intialize(1, false);
            return new EnemyMonsterTeam(new List<EnemyBattleMonster>(enemies), wave);
        }

        // BattleController gives each action to BattleService.ReserveAction and steps the battle with Progress
        static ActionResult Run(BattleService battle, BattleMonsterAction action)
        {
            ActionResult result = null;
            Action<ActionResult> keep = r => result = r;
            // The handler is added before ReserveAction and removed after Progress, so result
            // holds the last ActionResult raised during this one step. It stays null if no result
            // was raised. Removing the handler stops later Runs from writing into this closure.
            battle.onActionAfter += keep;
            battle.ReserveAction(action);
            battle.Progress();
            battle.onActionAfter -= keep;
            return result;
        }

        static DamageDetail Damage(ActionResult result)
        {
            // Reads the first target's damage from the first action detail, which is all a single
            // normal attack on one target produces here.
            return result.ActionDetails[0].AttackResult.DamageDetails[0];
        }

        // The damage rule of BattleObject.ReceiveAttack: attack Rate (critical, element) on the attack, less defense,
        // then the defender's resist for the attack's element, at least 1.
        static long Expected(DamageDetail detail, long attack, long defense, Rate resist)
        {
            // The critical and element rates are added into one Rate before it is applied to the
            // attack. Defense is subtracted after the rate and the result is held at 1 or more;
            // the resist is applied next and is again held at 1 or more. So a hit never deals less
            // than 1, even against a full resist.
            var rate = new Rate();
            if (detail.IsCritical) rate += GlobalSetting.BattleCriticalEnhanced;
            if (detail.IsEnhanceElement) rate += GlobalSetting.BattleElementEnhanced;
            if (detail.IsWeakElement) rate += GlobalSetting.BattleElementWeaken;
            var damage = Math.Max(rate.convert(attack) - (int)defense, 1);
            return Math.Max(resist.convert(damage), 1);
        }

        [Fact]
        public void AttackDamageFollowsElementAdvantageWeaknessAndResist()
        {
            EngineHost.Reset();
            // attack 15: the attack's random spread (attack/16) is 0
            var fire = Player("Fire", 1000, 15, 0);
            var playerTeam = new PlayerMonsterTeam(new List<PlayerBattleMonster> { fire });
            var earth = Enemy(11, "Earth", 1000, 10, 2);
            var water = Enemy(12, "Water", 1000, 10, 2);
            var air = Enemy(13, "Air", 1000, 10, 2);
            var enemyTeam = EnemyTeam(earth, water, air);
            var battle = new BattleService(playerTeam, enemyTeam);

            // Fire against Earth is expected to be enhanced, against Water weakened, and against
            // Air neither. Each enemy has 1000 life, so its remaining life shows the damage of its
            // one hit.
            foreach (var enemy in new[] { earth, water, air })
            {
                enemyTeam.SetNormalTarget(enemy);
                var detail = Damage(Run(battle, fire.Action()));
                Assert.Same(enemy, detail.Target);
                Assert.Equal(enemy == earth, detail.IsEnhanceElement);
                Assert.Equal(enemy == water, detail.IsWeakElement);
                Assert.Equal(Expected(detail, 15, 2, new Rate()), detail.FinalDamage);
                Assert.Equal(1000 - detail.FinalDamage, enemy.CurrentLifePoint);
            }
            // This check ties the element flags to their direction: an advantage adds a positive
            // rate and a weakness adds a negative one.
            Assert.True(GlobalSetting.BattleElementEnhanced.Value > 0 && GlobalSetting.BattleElementWeaken.Value < 0);

            // fire resist on the air monster cuts fire damage by its rate
            var resist = new AbilityParameter();
            resist.Ability = SkillParameter.Ability.ResistUp;
            resist.Element = Element.Fire;
            resist.Power = -5000;
            resist.Duration = 3;
            resist.Target = SkillParameter.Target.Self;
            resist.TargetObject = air;
            resist.Bonus = new Rate();
            // The status command is executed straight on the air monster, with no action, so no
            // turn passes before the next attack.
            new AddedExtraStatusAbiliityCommand(SkillParameter.Ability.ResistUp).Execute(null, resist);
            var before = air.CurrentLifePoint;
            enemyTeam.SetNormalTarget(air);
            var resisted = Damage(Run(battle, fire.Action()));
            Assert.Equal(Expected(resisted, 15, 2, new Rate(-5000)), resisted.FinalDamage);
            Assert.True(resisted.FinalDamage < Expected(resisted, 15, 2, new Rate()));
            Assert.Equal(before - resisted.FinalDamage, air.CurrentLifePoint);
        }

        [Fact]
        public void ASkillLevelsBonusIsCountedOnceWhenTheSameSavedMonsterIsBuiltTwice()
        {
            // a scene's DAO hands the same saved monster to each part that builds it (the team and the member list)
            var skill = NewSkill("Attack", "Other", 150, 0);
            var level2 = new SkillLevel();
            level2.level = 2;
            level2.power1 = 15;
            skill.levels.Add(level2);
            // One saved instance is wrapped twice, and both wraps must read 165, which is the base
            // 150 plus level 2's power1 of 15. If the second wrap read 180, the first wrap would
            // have written its bonus into the shared Skill.
            var saved = NewUserMonster(1, "Fire", 1000, 15, 0, 0, skill);
            saved.skill1Level = 2;
            Assert.Equal(165, new WrappedUserMonster(saved, OneLevel()).Skills[0].skillParameters[0].power);
            Assert.Equal(165, new WrappedUserMonster(saved, OneLevel()).Skills[0].skillParameters[0].power);
        }

        [Fact]
        public void AChainedAttackAndHealGetTheChainBonus()
        {
            EngineHost.Reset();
            // attack 15: the attack's random spread (attack/16) is 0
            var attacker = Player("Fire", 1000, 15, 0, NewSkill("Attack", "Other", 0, 0));
            // The healer has cure 15. The enemy has 100000 life, so neither skill ends the battle.
            var healer = new PlayerBattleMonster(new WrappedUserMonster(NewUserMonster(2, "Water", 1000, 15, 15, 0, NewSkill("Heal", "Self", 0, 0)), OneLevel()));
            var playerTeam = new PlayerMonsterTeam(new List<PlayerBattleMonster> { attacker, healer });
            var battle = new BattleService(playerTeam, EnemyTeam(Enemy(11, "Fire", 100000, 1000, 0)));
            // Both Runs below get this same ChainSkill set at 3, and both expect the 20% bonus.
            var chain = new ChainSkill(new Rate());
            chain.SetChain(3);

            // the third skill of a chain: +20%
            var attack = Run(battle, attacker.SkillAttack(attacker.Skills[0], null, chain)).ActionDetails[0];
            Assert.Equal(Rate.toRate(20).Value, attack.AbilityParameter.Bonus.Value);
            // Attack 15 plus 20% is 18, which is the attack value passed to Expected; defense is
            // 0.
            Assert.Equal(Expected(attack.AttackResult.DamageDetails[0], 18, 0, new Rate()), attack.AttackResult.DamageDetails[0].FinalDamage);
            var heal = Run(battle, healer.SkillAttack(healer.Skills[0], null, chain)).ActionDetails[0];
            Assert.Equal(Rate.toRate(20).Value, heal.AbilityParameter.Bonus.Value);
        }

        [Fact]
        public void ExtraStatusIsAppliedRefusedWhenDuplicateAndWearsOff()
        {
            EngineHost.Reset();
            // The skill has power 5000 and duration 2. The enemy has 100000 life, so the normal
            // attacks below never end the battle.
            var player = Player("Fire", 1000, 100, 0, NewSkill("AttackUp", "Self", 5000, 2));
            var playerTeam = new PlayerMonsterTeam(new List<PlayerBattleMonster> { player });
            var enemyTeam = EnemyTeam(Enemy(11, "Air", 100000, 10, 0));
            var battle = new BattleService(playerTeam, enemyTeam);
            var skill = player.Skills[0];

            var applied = Run(battle, player.SkillAttack(skill)).ActionDetails[0].StatusChangeResult;
            Assert.Equal(new List<ExtraStatusAcceptable> { player }, applied.Targets);
            Assert.IsType<AttackUpStatus>(Assert.Single(player.GetEnableExtraStatus()).ExtraStatus);
            Assert.Equal(5000, player.ApplyExtraStatus().attackPower.Value);

            // A second cast while the status is active gives no targets and leaves a single
            // status; it does not stack.
            var again = Run(battle, player.SkillAttack(skill)).ActionDetails[0].StatusChangeResult;
            Assert.Empty(again.Targets);
            Assert.Single(player.GetEnableExtraStatus());

            // each normal attack counts one turn down
            Run(battle, player.Action());
            // The duration of 2 drops to 1 after one attack. After the next attack the status is
            // gone and the attack bonus is back to 0.
            Assert.Equal(1, Assert.Single(player.GetEnableExtraStatus()).EffectCount);
            Run(battle, player.Action());
            Assert.Empty(player.GetEnableExtraStatus());
            Assert.Equal(0, player.ApplyExtraStatus().attackPower.Value);
        }

        [Fact]
        public void HealStopsAtMaxLifeAndLifeStopsAtZero()
        {
            EngineHost.Reset();
            // The healer has cure 200 and attack 100. Each enemy has 50 life and attack 15, so one
            // enemy hit costs the team 15 and one healer hit kills an enemy.
            var healer = Player("Water", 1000, 100, 200, NewSkill("Heal", "Self", 0, 0));
            var playerTeam = new PlayerMonsterTeam(new List<PlayerBattleMonster> { healer });
            var first = Enemy(11, "Air", 50, 15, 0);
            var second = Enemy(12, "Air", 50, 15, 0);
            var enemyTeam = EnemyTeam(first, second);
            var battle = new BattleService(playerTeam, enemyTeam);
            var died = new List<ActionObject>();
            first.AddOnDiedListener(died.Add);

            Run(battle, first.Action());
            Assert.Equal(1000 - 15, playerTeam.LifePoint);
            var heal = Run(battle, healer.SkillAttack(healer.Skills[0])).ActionDetails[0].RecoverResult;
            // The heal is larger than the 15 lost, yet team life stops at its maximum of 1000.
            Assert.True(heal.Recover > 15);
            Assert.Equal(1000, playerTeam.LifePoint);

            var hit = Damage(Run(battle, healer.Action()));
            Assert.Same(first, hit.Target);
            // The damage is over 50, but life stops at 0 rather than going negative. The died
            // listener fires once, and the normal target moves to the surviving enemy.
            Assert.True(hit.FinalDamage > 50);
            Assert.Equal(0, first.CurrentLifePoint);
            Assert.False(first.IsAlive());
            Assert.Equal(new List<ActionObject> { first }, died);
            Assert.Same(second, enemyTeam.GetCurrentNormalTarget());
            Run(battle, healer.Action());
            Assert.Equal(BattleStatus.Win, battle.GetBattleStatus());

            var strong = Enemy(13, "Air", 1000, 5000, 0);
            // The new wave's attack of 5000 exceeds the team's 1000 life, so team life stops at 0
            // and the battle is lost.
            battle.NextWave(EnemyTeam(strong));
            Run(battle, strong.Action());
            Assert.Equal(0, playerTeam.LifePoint);
            Assert.Equal(BattleStatus.Lose, battle.GetBattleStatus());
        }

        [Fact]
        public void FasterGaugeActsFirstAndTheDeadStopActing()
        {
            EngineHost.Reset();
            // Attack 1000 against 100 life kills either enemy in one hit.
            var player = Player("Fire", 1000, 1000, 0);
            var playerTeam = new PlayerMonsterTeam(new List<PlayerBattleMonster> { player });
            var slow = Enemy(11, "Air", 100, 15, 0, 100);
            // Speed 600 against 100 is expected to fill the action gauge first.
            var fast = Enemy(12, "Air", 100, 15, 0, 600);
            var enemyTeam = EnemyTeam(slow, fast);
            var battle = new BattleService(playerTeam, enemyTeam);
            var manager = new GameObject("actions").AddComponent<MonsterActionManager>();
            manager.Initialize();
            manager.AddActionObjects(new List<EnemyBattleMonster> { slow, fast });

            var acted = new List<BattleMonster>();
            // Each frame steps the engine once and runs whatever actions the manager has ready.
            // The loop stops after 600 frames or once two actions are recorded.
            for (int frame = 0; frame < 600 && acted.Count < 2; frame++)
            {
                EngineHost.Step();
                foreach (var action in manager.Progress())
                {
                    acted.Add(action.Client);
                    Run(battle, action);
                    // Killing the fast enemy right after its action checks that a dead monster
                    // leaves the manager and does not act again.
                    if (action.Client == fast)
                    {
                        enemyTeam.SetNormalTarget(fast);
                        Run(battle, player.Action());
                    }
                }
            }
            // the fast one acts first and is killed; the slow one acts next
            Assert.Equal(new List<BattleMonster> { fast, slow }, acted);
            Assert.Empty(manager.FindByActionObjectType(ActionObjectType.Enemy).FindAll(o => o == fast));
        }

        [Fact]
        public void EnemyTurnsToItsSkillBelowTheLifeThreshold()
        {
            EngineHost.Reset();
            var player = Player("Fire", 1000, 60, 0);
            var playerTeam = new PlayerMonsterTeam(new List<PlayerBattleMonster> { player });
            var questMonster = new QuestMonster();
            questMonster.priority = 1;
            questMonster.monster = NewUserMonster(11, "Air", 100, 15, 0, 0, NewSkill("FixedAttack", "Other", 77, 0));
            // Above a threshold of 100 the enemy attacks; at or below 50 it uses skill 1, a fixed
            // attack of 77.
            questMonster.strategies = new List<QuestMonsterStrategy> { Strategy(100, "Attack", 0), Strategy(50, "Skill", 1) };
            var enemy = new EnemyBattleMonster(questMonster, OneLevel());
            var enemyTeam = EnemyTeam(enemy);
            var battle = new BattleService(playerTeam, enemyTeam);

            Run(battle, enemy.Action());
            Assert.Equal(1000 - 15, playerTeam.LifePoint);
            // The player's attack of 60 against 100 life and no defense leaves the enemy at or
            // under 50 life but still alive.
            Run(battle, player.Action());
            Assert.True(enemy.CurrentLifePoint <= 50 && enemy.IsAlive());
            // the tactics for the next action were chosen before the hit: one more attack, then the skill
            Run(battle, enemy.Action());
            // The second enemy action is still the normal attack of 15, for 30 lost in total. Only
            // the tactics chosen after it switch to the skill.
            Assert.Equal(1000 - 30, playerTeam.LifePoint);
            Assert.Equal(QuestMonsterStrategy.ActionKind.Skill, enemy.GetNextTactics().actionKind);
            var skill = Run(battle, enemy.Action());
            Assert.Same(enemy.Skills[0].Skill, skill.Skill);
            // The fixed attack deals exactly its power of 77, on top of the 30 already lost.
            Assert.Equal(1000 - 30 - 77, playerTeam.LifePoint);
        }

        [Fact]
        public void StunSkipsTheActionAndBarrierTakesTheDamage()
        {
            EngineHost.Reset();
            // The player's skill is Stun with a duration of 1.
            var player = Player("Fire", 1000, 15, 0, NewSkill("Stun", "Other", 0, 1));
            var playerTeam = new PlayerMonsterTeam(new List<PlayerBattleMonster> { player });
            var enemy = Enemy(11, "Air", 1000, 15, 0);
            var enemyTeam = EnemyTeam(enemy);
            var battle = new BattleService(playerTeam, enemyTeam);

            Run(battle, player.SkillAttack(player.Skills[0]));
            Assert.True(enemy.IsStun());
            // The stunned enemy's action yields no action details, and the team takes no damage.
            Assert.Empty(Run(battle, enemy.Action()).ActionDetails);
            Assert.Equal(1000, playerTeam.LifePoint);
            // the skipped turn wore the stun off
            Run(battle, enemy.Action());
            Assert.Equal(1000 - 15, playerTeam.LifePoint);

            var barrier = new AbilityParameter();
            barrier.Ability = SkillParameter.Ability.Barrier;
            // The barrier's power of 20 is its EffectCount, and damage is taken from that count
            // instead of from life.
            barrier.Power = 20;
            barrier.Target = SkillParameter.Target.Self;
            barrier.TargetObject = enemy;
            barrier.Bonus = new Rate();
            new AddedExtraStatusAbiliityCommand(SkillParameter.Ability.Barrier).Execute(null, barrier);
            var absorbed = Damage(Run(battle, player.Action()));
            Assert.Equal(0, absorbed.LifeDamage);
            Assert.Equal(1000, enemy.CurrentLifePoint);
            // The barrier count drops by the hit's full damage while life stays at 1000.
            Assert.Equal(20 - absorbed.FinalDamage, enemy.GetBarrierStatus().Get().EffectCount);
            Run(battle, player.Action());
            // The second hit used up what was left of the barrier, so the third hit reaches life.
            Assert.False(enemy.UseBarrier());
            var hit = Damage(Run(battle, player.Action()));
            Assert.Equal(1000 - hit.FinalDamage, enemy.CurrentLifePoint);
        }
    }
}
