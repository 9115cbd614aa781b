/*
 * Forwards every call to an EnemyStrategy, sitting between an enemy monster and that strategy. The
 * strategy's tactics set is prepared once at construction, before any other method reaches the
 * strategy.
 */
using Selririx.Moefan.Data;
using JsonFx.Json;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle
{
    /// <summary>
    /// 敵モンスターの行動を制御するクラス
    /// </summary>
    public class EnemyBehaviourController
    {
        private EnemyStrategy enemyStrategy;

        public EnemyBehaviourController(EnemyStrategy enemyStrategy)
        {
            this.enemyStrategy = enemyStrategy;
            this.enemyStrategy.UpdateTacticsSet();
        }

        public BattleMonsterAction Progress(EnemyBattleMonster monster)
        {
            // The monster argument is not passed on, so the strategy chooses the next action by
            // itself.
            return this.enemyStrategy.NextBattleAction();
        }

        public void SetOtherMonsters(List<EnemyBattleMonster> monsters)
        {
            this.enemyStrategy.SetOtherMonster(monsters);
        }

        public bool IsNextWarn()
        {
            EnemyTactics nextTactics = this.enemyStrategy.NextTactics();
            // No upcoming tactics means no warning.
            if (nextTactics == null)
                return false;
            return nextTactics.isWarning;
        }

        public EnemyTactics GetNextTactics() 
        {
            return this.enemyStrategy.NextTactics();
        }

        public List<EnemyTacticsSetHistory> GetEnemyTacticsSetHistories() 
        {
            return this.enemyStrategy.GetEnemyTacticsSetHistories();
        }

        public void SetEnemyTacticsSetHistories(List<EnemyTacticsSetHistory> enemyTacticsSetHistories) 
        {
            this.enemyStrategy.SetEnemyTacticsSetHistories(enemyTacticsSetHistories);
        }

        public void SetNextTactics(EnemyTactics tactics) {
            this.enemyStrategy.SetNextTactics(tactics);
        }

        public bool UseFirstAttack() {
            return this.enemyStrategy.UseFirstAttack();
        }

        public void SetFinishFirstAttack() {
            this.enemyStrategy.SetFinishFirstAttack();
        }
    }
}
