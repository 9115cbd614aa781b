/*
 * Turns an enemy's quest strategy rows into weighted tactics and chooses its action each turn.
 * Rows sharing a life threshold and rotation order are grouped into one tactics set. EnemyStrategy
 * sorts the sets from highest threshold down and queues the sets of the current threshold. Each
 * turn it pops a set and picks one tactic by weight. When the monster's life percent falls to a
 * lower threshold, the queue is rebuilt for that threshold. A history of completed sets makes
 * rotation-0 sets below threshold "100" run once, and the rotation-0 set at "100" runs as an
 * opening move only.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle
{
    public class EnemyStrategies
    {
        public EnemyStrategies()
        {
        }

        /// <summary>
        /// Groups rows by their threshold string and rotation order, in order of first appearance,
        /// and turns each row into one tactic in its group.
        /// </summary>
        public static EnemyStrategy CreateEnemyStrategies(EnemyBattleMonster monster,
            List<QuestMonsterStrategy> strategies)
        {
            List<EnemyTacticsSet> results = new List<EnemyTacticsSet>();
            strategies.ForEach(l =>
            {
                var opTacticsSet =
                    results.FindOption(ll => ll.threshold == l.threshold.ToString() && ll.rotationOrder == l.rotationOrder);
                EnemyTacticsSet set = null;
                if (opTacticsSet.IsDefined())
                {
                    set = opTacticsSet.Get();
                }
                else
                {
                    set = new EnemyTacticsSet();
                    set.rotationOrder = l.rotationOrder;
                    set.threshold = l.threshold.ToString();
                    set.tacticsSet = new List<EnemyTactics>();
                    results.Add(set);
                }

                set.tacticsSet.Add(CreateCommand(l, set));
            });

            return new EnemyStrategy(monster, results);
        }

        private static EnemyTactics CreateCommand(QuestMonsterStrategy strategy, EnemyTacticsSet tacticsSet)
        {
            EnemyTactics tactics = new EnemyTactics();
            tactics.actionKind = strategy.GetKind();
            tactics.weight = strategy.weight;
            tactics.isWarning = strategy.isWarning;
            if (strategy.GetKind() == QuestMonsterStrategy.ActionKind.Attack)
            {
                // Plain attacks carry no value. For other kinds the value is stored as text;
                // skills read it as a 1-based skill number.
                tactics.actionValue = null;
            }
            else
            {
                tactics.actionValue = strategy.value.ToString();
            }

            // The parent is a lightweight copy holding only the threshold and rotation order, not
            // the real set. Code that matches a tactic to its set must therefore compare GetId
            // values rather than references.
            tactics.parent = new EnemyTacticsSet();
            tactics.parent.rotationOrder = tacticsSet.rotationOrder;
            tactics.parent.threshold = tacticsSet.threshold;

            return tactics;
        }
    }

    public class EnemyStrategy
    {
        private EnemyBattleMonster monster;
        private List<EnemyTacticsSet> tacticsSets;

        private string currentThreshold;
        /// <summary>
        /// Sets of the current threshold still waiting to be used this rotation. ResetTacticsSets
        /// refills it when it runs out.
        /// </summary>
        private Queue<EnemyTacticsSet> currentTacticsSets;

        private EnemyTactics nextTactics;
        private List<EnemyBattleMonster> otherMonsters;

        /// <summary>
        /// Once true, the opening set at threshold "100" with rotation 0 is never queued again. It
        /// is also forced true whenever the current threshold is not "100".
        /// </summary>
        private bool finishFirstAttack;
        private bool useFirstAttack;

        private List<EnemyTacticsSetHistory> enemyTacticsSetHistories;

        public EnemyStrategy(EnemyBattleMonster monster, List<EnemyTacticsSet> tacticsSets)
        {
            this.monster = monster;
            this.tacticsSets = tacticsSets;

            this.currentTacticsSets = new Queue<EnemyTacticsSet>();
            this.currentThreshold = null;

            this.nextTactics = null;
            this.otherMonsters = new List<EnemyBattleMonster>();
            this.enemyTacticsSetHistories = new List<EnemyTacticsSetHistory>();

            // Sorts by threshold, highest first, then by rotation order, lowest first. For
            // example, sets 50_1, 100_2 and 100_1 become 100_1, 100_2, 50_1. Thresholds must parse
            // as integers, or the sort throws.
            this.tacticsSets.Sort((a, b) =>
            {
                int thresholdA = int.Parse(a.threshold);
                int thresholdB = int.Parse(b.threshold);

                if (thresholdA == thresholdB)
                {
                    return a.rotationOrder - b.rotationOrder;
                }
                else
                {
                    return thresholdB - thresholdA;
                }
            });
        }

        public void SetOtherMonster(List<EnemyBattleMonster> otherMonsters)
        {
            // The list is kept by reference, so sorting it in CreateBattleAction reorders the
            // caller's list.
            this.otherMonsters = otherMonsters;
        }

        public void SetFinishFirstAttack()
        {
            this.finishFirstAttack = true;
        }

        public void SetNextTactics(EnemyTactics enemyTactics)
        {
            // A threshold change is applied before the forced tactic, so the queue being trimmed
            // belongs to the current threshold.
            UpdateTacticsSet();

            bool isSet = this.nextTactics != null && this.nextTactics.parent.GetId() == enemyTactics.parent.GetId();

            this.nextTactics = enemyTactics;

            if (!isSet)
            {
                // When the forced tactic belongs to a different set, queued sets are dropped up to
                // and including its own set. For example, with a queue of 100_1, 100_2, 100_3 and
                // a parent of 100_2, only 100_3 remains. If no set matches, the queue ends up
                // empty.
                while (this.currentTacticsSets.Count > 0)
                {
                    EnemyTacticsSet t = this.currentTacticsSets.Dequeue();
                    if (t.GetId() == this.nextTactics.parent.GetId())
                    {
                        break;
                    }
                }
            }
        }

        public BattleMonsterAction NextBattleAction()
        {
            // Before any tactic has been chosen, the monster does a plain attack. UpdateTacticsSet
            // then builds the first queue, because a null threshold always counts as a change.
            if (NextTactics() == null)
            {
                BattleMonsterAction mAction2 = this.monster.Attack();
                UpdateTacticsSet();
                return mAction2;
            }

            BattleMonsterAction ret = null;
            // A silenced monster falls back to a plain attack, but the tactic still goes through
            // ProgressTactics below.
            if (this.monster.IsSilenceStatus())
            {
                ret = this.monster.Attack();
            }
            else
            {
                ret = CreateBattleAction();
            }

            // When the threshold changes, UpdateTacticsSet has already moved to the next tactic,
            // so progressing again would skip one.
            if (!UpdateTacticsSet())
            {
                ProgressTactics();
            }

            return ret;
        }

        private BattleMonsterAction CreateBattleAction()
        {
            BattleMonsterAction mAction = null;

            switch (this.nextTactics.actionKind)
            {
                case QuestMonsterStrategy.ActionKind.Skill:
                {
                    // actionValue is a 1-based skill number. A number beyond the monster's skills
                    // falls back to a plain attack.
                    int skillIndex = int.Parse(this.nextTactics.actionValue) - 1;
                    if (this.monster.Skills.Count > skillIndex)
                    {
                        BattleSkill battleSkill = this.monster.Skills[skillIndex];
                        BattleObject m = null;
                        // A self-target skill used by a boss option goes to the boss enemy among
                        // the other monsters. Any other self-target skill goes to the ally with
                        // the highest attack, or to the monster itself when it has no allies.
                        // Skills that do not target self receive a null target.
                        if (battleSkill.Skill.IsSelfTarget() && this.monster.isBossOption)
                        {
                            m = this.otherMonsters.Find(e => e.isBossEnemy);
                        }
                        else if(battleSkill.Skill.IsSelfTarget())
                        {
                            if (this.otherMonsters.Count > 0)
                            {
                                this.otherMonsters.Sort((a, b) => (int)b.GetParameter().AttackPoint - (int)a.GetParameter().AttackPoint);
                                m = this.otherMonsters[0];
                            }
                            else
                            {
                                m = this.monster;
                            }
                        }

                        mAction = this.monster.SkillAttack(battleSkill, m, null);

                    }
                    else
                    {
                        mAction = this.monster.Attack();
                    }

                    break;
                }

                case QuestMonsterStrategy.ActionKind.Attack:
                    mAction = this.monster.Attack();
                    break;
                default:
                    mAction = this.monster.Attack();
                    break;
            }

            return mAction;
        }

        private EnemyTactics SelectTactics(EnemyTacticsSet t)
        {
            if (t == null)
            {
                return null;
            }

            int totalWeight = 0;
            t.tacticsSet.ForEach(e => totalWeight += e.weight);
            int weightSum = 0;
            // Weighted pick: Range returns a value from 0 up to totalWeight minus 1, and the first
            // running sum above it wins. With weights 1 and 3, a value of 0 picks the first tactic
            // and values 1 to 3 pick the second. If all weights are zero, null is returned.
            int rand = UnityEngine.Random.Range(0, totalWeight);
            foreach (EnemyTactics tactics in t.tacticsSet)
            {
                weightSum += tactics.weight;
                if (weightSum > rand)
                {
                    return tactics;
                }
            }

            return null;
        }

        public EnemyTactics NextTactics()
        {
            return this.nextTactics;
        }

        public void ProgressTactics()
        {
            if (this.nextTactics != null)
            {
                // A stunned monster keeps the same tactic, nothing is recorded, and the tactic is
                // tried again next turn.
                if (this.monster.IsStun())
                {
                    //スタン時は積み直し
                    return;
                }

                var currentTactics = this.nextTactics.parent;
                // A run-once set is kept while the monster is silenced, so it is not used up by
                // the fallback attack.
                if (currentTactics.IsOnlyOnce() && this.monster.IsSilenceStatus())
                {
                    //沈黙時は積み直し
                    return;
                }

                // Recording the set lets ResetTacticsSets skip run-once sets that have already
                // been used.
                enemyTacticsSetHistories.Add(EnemyTacticsSetHistory.Create(currentTactics.GetId()));
            }

            EnemyTacticsSet next = PopTacticsSet();
            this.nextTactics = SelectTactics(next);
        }

        public bool UpdateTacticsSet()
        {
            if (UpdateThreshold())
            {
                ResetTacticsSets();
                ProgressTactics();

                return true;
            }

            return false;
        }

        private bool UpdateThreshold()
        {
            // The first call always counts as a change, so the initial queue is built for the
            // highest threshold.
            if (this.currentThreshold == null)
            {
                return true;
            }

            long current = long.Parse(this.currentThreshold);
            long currentLifePer = GetCurrentLifePer();
            // Candidates are thresholds below the current one and at or above the life percent.
            // Because the sets are sorted highest first, the step goes to the nearest lower
            // threshold. For example, going from 100 with sets 70 and 40 at 35% life moves to 70,
            // and a later call moves to 40.
            List<EnemyTacticsSet> nextSets = this.tacticsSets.Filter(e =>
            {
                long threshold = long.Parse(e.threshold);
                return threshold < current && currentLifePer <= threshold;
            });

            Option<EnemyTacticsSet> next = nextSets.FirstOption();
            if (next.IsDefined())
            {
                this.currentThreshold = next.Get().threshold;
                return true;
            }
            else
            {
                return false;
            }
        }

        public List<EnemyTacticsSetHistory> GetEnemyTacticsSetHistories()
        {
            return this.enemyTacticsSetHistories;
        }

        public void SetEnemyTacticsSetHistories(List<EnemyTacticsSetHistory> enemyTacticsSetHistories)
        {
            this.enemyTacticsSetHistories = enemyTacticsSetHistories;
        }

        private void ResetTacticsSets()
        {
            this.currentTacticsSets = new Queue<EnemyTacticsSet>();
            foreach (EnemyTacticsSet tacticsSet in this.tacticsSets)
            {
                if (this.currentThreshold == null)
                {
                    // A missing threshold takes the first set's threshold, which after sorting is
                    // the highest.
                    this.currentThreshold = tacticsSet.threshold;
                }

                if (this.currentThreshold == tacticsSet.threshold)
                {
                    bool onlyOnce = tacticsSet.IsOnlyOnce();
                    bool firstAttack = tacticsSet.IsFirstAttack();

                    // The opening set is only offered while still at threshold "100". Reaching any
                    // lower threshold closes it for good.
                    if (this.currentThreshold != "100")
                    {
                        this.finishFirstAttack = true;
                    }

                    if (!this.finishFirstAttack && firstAttack)
                    {
                        this.currentTacticsSets.Enqueue(tacticsSet);
                        this.useFirstAttack = true;
                        this.finishFirstAttack = true;
                    }
                    else if (this.finishFirstAttack && firstAttack)
                    {
                        continue;
                    }
                    else
                    {
                        // 消化した？
                        if (this.enemyTacticsSetHistories.Exists(l => l.id == tacticsSet.GetId()) && onlyOnce)
                        {
                            continue;
                        }

                        this.currentTacticsSets.Enqueue(tacticsSet);
                    }
                }
            }
        }

        private EnemyTacticsSet PopTacticsSet()
        {
            if (this.currentTacticsSets.Count > 0)
            {
                return this.currentTacticsSets.Dequeue();
            }

            // An empty queue is refilled from the current threshold, so the sets repeat in
            // rotation. Null is returned only when that threshold has no usable sets.
            ResetTacticsSets();

            if (this.currentTacticsSets.Count > 0)
            {
                return this.currentTacticsSets.Dequeue();
            }

            return null;
        }

        private long GetCurrentLifePer()
        {
            long lifePoint = this.monster.Param.LifePoint;
            long curLifePoint = this.monster.CurrentLifePoint;
            // Integer percent, rounded down. For example, 350 of 1000 life gives 35.
            long ret = (curLifePoint * 100) / lifePoint;

            return ret;
        }

        public bool UseFirstAttack()
        {
            return this.useFirstAttack;
        }
    }

    public class EnemyTacticsSet
    {
        public string threshold;
        public int rotationOrder;
        public List<EnemyTactics> tacticsSet;

        public EnemyTacticsSet()
        {
        }

        public string GetId()
        {
            // The id pairs threshold and rotation order, so a copied parent and its real set share
            // an id.
            return "{0}_{1}".Formats(this.threshold, this.rotationOrder);
        }

        public bool IsOnlyOnce()
        {
            // Rotation 0 below threshold "100" marks a set that runs once. Rotation 0 at "100"
            // marks the opening attack. The checks are exact string comparisons.
            return this.threshold != "100" && this.rotationOrder == 0;
        }

        public bool IsFirstAttack()
        {
            return this.threshold == "100" && this.rotationOrder == 0;
        }
    }

    public class EnemyTactics
    {
        public QuestMonsterStrategy.ActionKind actionKind;
        public string actionValue;
        public int weight;
        public bool isWarning;

        public EnemyTacticsSet parent;

        public EnemyTactics()
        {
        }
    }

    public class EnemyTacticsSetHistory
    {
        public string id;

        public EnemyTacticsSetHistory()
        {
        }

        public static EnemyTacticsSetHistory Create(string id)
        {
            EnemyTacticsSetHistory result = new EnemyTacticsSetHistory();
            result.id = id;

            return result;
        }
    }
}
