/*
 * Builds the visual effects for the enemy side of a battle by turning each phase of an action into
 * an Effect. The team-level CutIn, Chain, ActionBegin and Action phases return empty sequences.
 * The reaction and end phases fan out to per-monster controllers and gather their effects into one
 * ParallelEffect built by EffectUtils.Sync. Targets are resolved either through the
 * BattleEffectControllerContainer passed in or through the list handed over by Initialize, so
 * Initialize must run before any Reaction, ReactionEnd or ActionEnd call. OnMayChangeStatus
 * forwards to the owning EnemyTeamController so that it refreshes status icons.
 */
using System.Collections.Generic;
using UnityEngine;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;

using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Converters;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.Battle;

namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyTeamBattleEffectController : BattleEffectController {

        EnemyTeamController enemyTeamController;
        /// <summary>
        /// One effect controller per EnemyMonsterController, in the order the team layout produced
        /// them. The team-wide and end phases iterate this list, so an empty list yields empty
        /// parallel effects, and a list never set by Initialize throws on the first foreach.
        /// </summary>
        List<EnemyBattleEffectController> enemyBattleEffectControllers;
        GameObject effectPositionObject;

        public void Initialize(
                EnemyTeamController enemyTeamController,
                List<EnemyBattleEffectController> enemyBattleEffectControllers,
                GameObject effectPositionObject
        )
        {
            this.enemyTeamController = enemyTeamController;
            this.enemyBattleEffectControllers = enemyBattleEffectControllers;
            this.effectPositionObject = effectPositionObject;
        }

        /// <summary>
        /// Returns an empty sequence rather than null, so the enemy team contributes no visual to
        /// this phase but the result can still be combined with other effects.
        /// </summary>
        public override Effect CutIn( BattleEffectControllerContainer becc, ActionResult actionResult ) {
            return EffectUtils.Seq();
        }

        public override Effect Chain( ActionResult actionResult ) {
            return EffectUtils.Seq();
        }

        public override Effect ActionBegin( BattleEffectControllerContainer becc, ActionResult actionResult ) {
            return EffectUtils.Seq();
        }

        /// <summary>
        /// All three Action overloads, for attack, recovery and extra-status results, return empty
        /// sequences in the same way.
        /// </summary>
        public override Effect Action( BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult ) {
            return EffectUtils.Seq();
        }
        public override Effect Action( BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult ) {
            return EffectUtils.Seq();
        }
        public override Effect Action( BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult ) {
            return EffectUtils.Seq();
        }

        /// <summary>
        /// Adds one child effect per DamageDetail, each passing the whole attackResult to the
        /// target's own controller. For example, details hitting monsters A and B give two parallel
        /// Reaction effects. A target listed in two details gets its Reaction added twice.
        /// </summary>
        public override Effect Reaction( BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult ) {
            ParallelEffect parallelEffect = EffectUtils.Sync();
            foreach( DamageDetail damageDetail in attackResult.DamageDetails ) {
                // The controller comes from the container, so a target on any side is handled by
                // its own controller. A target the container cannot resolve would leave
                // targetController null and throw on the next line.
                BattleEffectController targetController = becc.GetByBattleObject( damageDetail.Target );
                parallelEffect.Add( targetController.Reaction( becc, abilityParameter, attackResult ) );
            }
            return parallelEffect;
        }
        public override Effect Reaction( BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult ) {
            ParallelEffect parallelEffect = EffectUtils.Sync();
            // A recovery reaction is played once for each entry in Targets, in parallel.
            foreach( BattleMonster target in recoverResult.Targets ) {
                BattleEffectController targetController = becc.GetByBattleObject( target );
                parallelEffect.Add( targetController.Reaction( becc, abilityParameter, recoverResult ) );
            }
            return parallelEffect;
        }
        public override Effect Reaction( BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult ) {
            ParallelEffect parallelEffect = EffectUtils.Sync();
            // A status placed on the EnemyMonsterTeam itself is shown by every enemy monster's
            // controller. A status on a single BattleObject goes through becc. Targets of any
            // other type are skipped.
            foreach( ExtraStatusAcceptable target in extraStatusChangeResult.Targets ) {
                if( target is EnemyMonsterTeam ) {
                    foreach( EnemyBattleEffectController ebec in enemyBattleEffectControllers ) {
                        parallelEffect.Add( ebec.Reaction( becc, abilityParameter, extraStatusChangeResult ) );
                    }
                } else if( target is BattleObject ) {
                    BattleEffectController targetController = becc.GetByBattleObject( target as BattleObject );
                    parallelEffect.Add( targetController.Reaction( becc, abilityParameter, extraStatusChangeResult ) );
                }
            }
            return parallelEffect;
        }

        public override Effect ReactionEnd( BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult ) {
            ParallelEffect parallelEffect = EffectUtils.Sync();

            // Every enemy monster plays its end effect, whether or not it appeared in the damage
            // details.
            foreach( EnemyBattleEffectController ebec in enemyBattleEffectControllers ) {
                parallelEffect.Add( ebec.ReactionEnd( becc, abilityParameter, attackResult ) );
            }
            
            return parallelEffect;
        }
        public override Effect ReactionEnd( BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult ) {
            ParallelEffect parallelEffect = EffectUtils.Sync();

            foreach( EnemyBattleEffectController ebec in enemyBattleEffectControllers ) {
                parallelEffect.Add( ebec.ReactionEnd( becc, abilityParameter, recoverResult ) );
            }

            return parallelEffect;
        }
        public override Effect ReactionEnd( BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult ) {
            ParallelEffect parallelEffect = EffectUtils.Sync();


            // Abilities aimed at a whole team, either OtherTeam or SelfTeam, also show the
            // extra-status information once at team level, in parallel with the per-monster end
            // effects. Other target kinds skip that panel.
            if( abilityParameter.Target == SkillParameter.Target.OtherTeam
             || abilityParameter.Target == SkillParameter.Target.SelfTeam )
            {
                parallelEffect.Add( ShowExtraStatusInformation( becc, extraStatusChangeResult ) );
            }

            foreach( EnemyBattleEffectController ebec in enemyBattleEffectControllers ) {
                parallelEffect.Add( ebec.ReactionEnd( becc, abilityParameter, extraStatusChangeResult ) );
            }

            return parallelEffect;
        }

        public override Effect ActionEnd( BattleEffectControllerContainer becc, ActionResult actionResult ) {
            ParallelEffect parallelEffect = EffectUtils.Sync();

            // Every enemy controller receives the action's end phase, and all of their effects run
            // together.
            foreach( EnemyBattleEffectController ebec in enemyBattleEffectControllers ) {
                parallelEffect.Add( ebec.ActionEnd( becc, actionResult ) );
            }

            return parallelEffect;
        }
        /// <summary>
        /// Relies on the team controller stored by Initialize, which refreshes every enemy's status
        /// icons.
        /// </summary>
        public void OnMayChangeStatus(){
            enemyTeamController.OnMayChangeStatus();
        }

    }
}
