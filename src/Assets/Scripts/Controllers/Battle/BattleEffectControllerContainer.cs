/*
 * Hands out effect and UI controllers during battle. It maps a battle model object to the effect
 * controller that animates it: individual player and enemy monsters resolve through their team
 * controllers, and whole teams resolve to the team-level effect controller. It also holds the
 * field and information controllers so effect code can reach them through a single object.
 */
using System.Collections.Generic;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Battle
{
    /// <summary>
    /// All four controllers are fixed at construction and never replaced.
    /// </summary>
    public class BattleEffectControllerContainer
    {
        private PlayerTeamController playerTeamController;
        private EnemyTeamController enemyTeamController;
        private FieldController fieldController;
        private BattleInformationController battleInformationController;
        
        public BattleEffectControllerContainer (PlayerTeamController playerTeamController, EnemyTeamController enemyTeamController, FieldController fieldController, BattleInformationController battleInformationController)
        {
            this.playerTeamController = playerTeamController;
            this.enemyTeamController = enemyTeamController;
            this.fieldController = fieldController;
            this.battleInformationController = battleInformationController;
        }
        
        /// <summary>
        /// The checks run in a fixed order over the four concrete kinds. Any other BattleObject,
        /// including null, returns null, and callers such as DoEffect pass that result on
        /// unchecked.
        /// </summary>
        public BattleEffectController GetByBattleObject (BattleObject battleObject)
        {
            if (battleObject is PlayerBattleMonster) {
                return GetPlayerMonsterController (battleObject as PlayerBattleMonster);
            } else if (battleObject is PlayerMonsterTeam) {
                return GetPlayerTeamBattleEffectController ();
            } else if (battleObject is EnemyBattleMonster) {
                return GetEnemyMonsterController (battleObject as EnemyBattleMonster);
            } else if (battleObject is EnemyMonsterTeam) {
                return GetEnemyTeamBattleEffectController ();
            }

            return null;
        }

        public BattleInformationController GetBattleInformationController ()
        {
            return this.battleInformationController;
        }
        
        public FieldController GetFieldController ()
        {
            return this.fieldController;
        }
        
        public PlayerTeamController GetPlayerTeamController ()
        {
            return this.playerTeamController;
        }

        public PlayerTeamBattleEffectController GetPlayerTeamBattleEffectController ()
        {
            return this.playerTeamController.GetEffectController ();
        }

        public EnemyTeamBattleEffectController GetEnemyTeamBattleEffectController ()
        {
            return this.enemyTeamController.GetEffectController ();
        }

        /// <summary>
        /// Works in two steps: the team controller finds the monster's controller, and that
        /// controller supplies its effect controller. The monster must belong to that team's
        /// controller.
        /// </summary>
        public EnemyBattleEffectController GetEnemyMonsterController (BattleMonster enemyMonster)
        {
            var enemyMonsterController = this.enemyTeamController.GetEnemyMonsterController (enemyMonster);
            return enemyMonsterController.GetEffectController ();
        }

        public PlayerBattleEffectController GetPlayerMonsterController (BattleMonster playerMonster)
        {
            var playerMonsterController = this.playerTeamController.GetPlayerMonsterController (playerMonster);
            return playerMonsterController.GetEffectController ();
        }

        /// <summary>
        /// Builds a fresh list holding one effect controller for each player monster controller the
        /// team reports.
        /// </summary>
        public List<PlayerBattleEffectController> GetPlayerMonsterControllers ()
        {
            var playerMonsterController = this.playerTeamController.GetPlayerMonsterControllers ();
            return playerMonsterController.Map (l => l.GetEffectController ());
        }
    }
}
