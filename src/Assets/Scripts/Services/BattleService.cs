/*
 * Runs a battle one step at a time. Each Progress call either executes the oldest reserved monster
 * action against the teams held at that moment, or fires onProgress when nothing is queued.
 * Callers read the outcome through GetBattleStatus, and NextWave swaps in new enemies.
 */
namespace Selririx.Moefan.Services
{
    using Selririx.Moefan.Models.Battle;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// バトルの状態
    /// </summary>
    public enum BattleStatus
    {
        Progress,
        Win,
        Lose,
    }

    /// <summary>
    /// バトルの進行: 予約された行動を1つずつ実行し、無ければゲージを進める(onProgress)
    /// </summary>
    public class BattleService
    {
        /// <summary>
        /// The default empty delegates let both events be raised without null checks, even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<ActionResult> onActionAfter = delegate {};
        public event Action onProgress = delegate {};

        PlayerMonsterTeam playerTeam;
        EnemyMonsterTeam enemyTeam;
        Queue<BattleMonsterAction> reservedActions = new Queue<BattleMonsterAction>();
        BattleMonsterActionExecutor executor = new BattleMonsterActionExecutor();

        public BattleService(PlayerMonsterTeam playerTeam, EnemyMonsterTeam enemyTeam)
        {
            this.playerTeam = playerTeam;
            this.enemyTeam = enemyTeam;
        }

        /// <summary>
        /// 次のウェーブの敵に入れ替える(前のウェーブの行動予約は捨てる)
        /// </summary>
        public void NextWave(EnemyMonsterTeam enemyTeam)
        {
            this.enemyTeam = enemyTeam;
            reservedActions.Clear();
        }

        public BattleStatus GetBattleStatus()
        {
            // Player defeat is checked first, so if both teams are down at once the result is
            // Lose.
            if (!playerTeam.IsAlive())
            {
                return BattleStatus.Lose;
            }
            if (!enemyTeam.IsAlive())
            {
                return BattleStatus.Win;
            }
            return BattleStatus.Progress;
        }

        public void ReserveAction(BattleMonsterAction action)
        {
            reservedActions.Enqueue(action);
        }

        public void Progress()
        {
            if (reservedActions.Count == 0)
            {
                onProgress();
                return;
            }

            var action = reservedActions.Dequeue();
            // Teams are bound when the action runs rather than when it is reserved, so it always
            // faces the current wave. An empty action, or one whose client is not a player, gets
            // the enemy team as its own side.
            if (action.NonEmpty() && action.Client.IsPlayer())
            {
                action.SetSelfTeam(playerTeam);
                action.SetOtherTeam(enemyTeam);
            }
            else
            {
                action.SetSelfTeam(enemyTeam);
                action.SetOtherTeam(playerTeam);
            }
            var result = executor.Execute(action);
            // The action's own hook sees the result before any subscriber of onActionAfter.
            action.OnActionAfter(result);
            onActionAfter(result);
        }
    }
}
