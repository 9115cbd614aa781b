/*
 * Builds the battle effects for the player team's side. Damage, recovery and extra-status results
 * each become a parallel group of coroutines that drive the life-point display, field shake, team
 * voice lines and the per-monster controllers. The action-side hooks (cut-in, chain, action begin
 * and end, and the three Action overloads) all return empty sequences, so this side only reacts to
 * results. Initialize must run first, because Reaction, ReactionEnd and the voice coroutines
 * dereference the stored controllers and team. Every ReactionEnd overload ends by refreshing the
 * status icons through OnReactionAfter.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.Battle;
using UnityEngine;
using System.Collections;

namespace Selririx.Moefan.Controllers.Battle
{
    public class PlayerTeamBattleEffectController : BattleEffectController
    {
        /// <summary>
        /// Target of every icon refresh, reached through OnMayChangeStatus.
        /// </summary>
        private MonsterStatusIconsController monsterStatusIconsController;
        /// <summary>
        /// Plays the damaged, recovered and damage-ended animations on the team's shared life
        /// display.
        /// </summary>
        private PlayerTeamLifePointController playerTeamLifePointController;
        private GameObject playerTeamEffectPositionObject;

        /// <summary>
        /// Supplies the team's max life point for the voice threshold and the monster list whose
        /// image ids select the voices.
        /// </summary>
        private PlayerMonsterTeam playerMonsterTeam;

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="monsterStatusIconsController"></param>
        /// <param name="playerTeamLifePointController"></param>
        /// <param name="playerTeamEffectPositionObject"></param>
        /// <param name="playerMonsterTeam"></param>
        public void Initialize(MonsterStatusIconsController monsterStatusIconsController, PlayerTeamLifePointController playerTeamLifePointController, GameObject playerTeamEffectPositionObject, PlayerMonsterTeam playerMonsterTeam)
        {
            // Stores references only; nothing is validated, so a null argument fails later, when
            // the matching effect first runs.
            this.monsterStatusIconsController = monsterStatusIconsController;
            this.playerTeamLifePointController = playerTeamLifePointController;
            this.playerTeamEffectPositionObject = playerTeamEffectPositionObject;

            this.playerMonsterTeam = playerMonsterTeam;
        }

        /// <summary>
        /// カットイン
        /// </summary>
        /// <param name="becc"></param>
        /// <param name="actionResult"></param>
        /// <returns></returns>
        public override Effect CutIn(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            // An empty sequence, so the player side adds nothing to the cut-in stage.
            return EffectUtils.Seq();
        }

        /// <summary>
        /// 連携判定
        /// </summary>
        /// <param name="actionResult"></param>
        /// <returns></returns>
        public override Effect Chain(ActionResult actionResult)
        {
            // The player side adds no effect to the chain check either.
            return EffectUtils.Seq();
        }

        public override Effect ActionBegin(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            return EffectUtils.Seq();
        }

        /// <summary>
        /// 攻撃をした側のエフェクト
        /// </summary>
        /// <param name="becc"></param>
        /// <param name="abilityParameter"></param>
        /// <param name="attackResult"></param>
        /// <returns></returns>
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
        {
            // The attacking side's visuals are not produced here, so the attack, recovery and
            // status-change Action overloads all return empty sequences.
            return EffectUtils.Seq();
        }

        /// <summary>
        /// 攻撃をした側のエフェクト
        /// </summary>
        /// <param name="becc"></param>
        /// <param name="abilityParameter"></param>
        /// <param name="recoverResult"></param>
        /// <returns></returns>
        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            return EffectUtils.Seq();
        }

        public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            return EffectUtils.Seq();
        }

        /// <summary>
        /// 攻撃を受けた側のエフェクト
        /// </summary>
        /// <param name="becc"></param>
        /// <param name="abilityParameter"></param>
        /// <param name="attackResult"></param>
        /// <returns></returns>
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
        {
            // Every added effect starts together, so each damage-detail animation, the voice and
            // the field shake overlap instead of queuing.
            ParallelEffect parallelEffect = EffectUtils.Sync();
            // Adds one life-display animation per damage detail, passing both the final damage and
            // the life damage. With no details, only the voice and the shake run.
            foreach (Models.Battle.DamageDetail d in attackResult.DamageDetails)
            {
                parallelEffect.Add (EffectUtils.Exec (playerTeamLifePointController.DoDamagedEffect (d.FinalDamage, d.LifeDamage)));
            }
            parallelEffect.Add (EffectUtils.Exec (PlayDamageVoice (attackResult)));
			parallelEffect.Add (EffectUtils.Exec (becc.GetFieldController ().ShakeField (0.5f, 0.5f)));
            return parallelEffect;
        }

        /// <summary>
        /// 回復されたエフェクト
        /// </summary>
        /// <param name="becc"></param>
        /// <param name="abilityParameter"></param>
        /// <param name="recoverResult"></param>
        /// <returns></returns>
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            ParallelEffect parallelEffect = EffectUtils.Sync();
            // A recovery needs only the life display, so the group holds a single effect.
            parallelEffect.Add(EffectUtils.Exec(playerTeamLifePointController.DoRecoveredEffect(recoverResult.Recover)));
            return parallelEffect;
        }

        /// <summary>
        /// 追加効果を受けたエフェクト
        /// </summary>
        /// <param name="becc"></param>
        /// <param name="abilityParameter"></param>
        /// <param name="extraStatusChangeResult"></param>
        /// <returns></returns>
        public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            ParallelEffect parallelEffect = EffectUtils.Sync();
            // 適用したものすべてにたいしてpの効果を表示をする
            var controllers = becc.GetPlayerMonsterControllers();
            foreach (var controller in controllers)
            {
                parallelEffect.Add(controller.Reaction(becc, abilityParameter, extraStatusChangeResult));
            }

			// A null ExtraStatus skips the voice and shake, but the per-monster reactions above
			// have already been added.
			if (extraStatusChangeResult.ExtraStatus != null) {
				// Only a status whose setting is a debuff triggers the medium damage voice and the
				// same 0.5, 0.5 field shake used for attacks.
				if (extraStatusChangeResult.ExtraStatus.ExtraStatus.Setting ().IsDebuff) {
					parallelEffect.Add (EffectUtils.Exec (PlayReceiveDebuffVoice ()));
					parallelEffect.Add (EffectUtils.Exec (becc.GetFieldController ().ShakeField (0.5f, 0.5f)));
				}
			}

            return parallelEffect;
        }

        private IEnumerator PlayDamageVoice(AttackResult attackResult)
        {
            // Adds up LifeDamage across all damage details, so a multi-hit attack is judged by its
            // combined total.
            var damages = attackResult.DamageDetails.Map((arg) => arg.LifeDamage.Wrap());
            long totalDamage = 0;
            damages.ForEach((l) => {
                totalDamage += l;
            });
            long maxLifePoint = this.playerMonsterTeam.MaxLifePoint;

            var ids = playerMonsterTeam.GetMonsters().Map((l) => l.Param.Monster.GetImageId().Wrap());
            // The threshold is a quarter of the team's max life. For example, with a max of 4000
            // the rate is 1000: a total of 1000 plays DamageLarge (the test is >=), while 999
            // plays DamageSmall.
            float rate = maxLifePoint * 0.25f;
            if (totalDamage >= rate) {
                BattleResourceManager.Instance.PlayMultiMonsterVoice(ids, VoiceType.DamageLarge);
            } else {
                BattleResourceManager.Instance.PlayMultiMonsterVoice(ids, VoiceType.DamageSmall);
            }
            // The voice starts on the coroutine's first step, and the single yield makes this an
            // iterator that Exec can wrap as an effect.
            yield return null;
        }

        private IEnumerator PlayReceiveDebuffVoice()
        {
            // Every monster currently in the team is passed, and each debuff uses the DamageMedium
            // voice type whatever its size.
            var ids = playerMonsterTeam.GetMonsters().Map((l) => l.Param.Monster.GetImageId().Wrap());

            BattleResourceManager.Instance.PlayMultiMonsterVoice(ids, VoiceType.DamageMedium);
            yield return null;
        }

        /// <summary>
        /// ダメージを受けた後エフェクト
        /// </summary>
        /// <param name="becc"></param>
        /// <param name="abilityParameter"></param>
        /// <param name="attackResult"></param>
        /// <returns></returns>
        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
        {
            ParallelEffect parallelEffect = EffectUtils.Sync();
            // Finishes the life display's damage state while the status icons refresh in parallel.
            parallelEffect.Add(EffectUtils.Exec(playerTeamLifePointController.DoDamageEndedEffect()));
            parallelEffect.Add(EffectUtils.Exec(OnReactionAfter(becc)));
            return parallelEffect;
        }

        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
        {
            // A recovery has no extra end animation, so only the icon refresh runs, wrapped in a
            // one-step sequence.
            return EffectUtils.Seq
            (
                EffectUtils.Exec(OnReactionAfter(becc))
            );
        }


        public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
        {
            ParallelEffect parallelEffect = EffectUtils.Sync();
            // Shows the status-change information alongside the icon refresh, so newly applied
            // statuses appear on both.
            parallelEffect.Add(ShowExtraStatusInformation(becc, extraStatusChangeResult));
            parallelEffect.Add(EffectUtils.Exec(OnReactionAfter(becc)));
            return parallelEffect;
        }

        public override Effect ActionEnd(BattleEffectControllerContainer becc, ActionResult actionResult)
        {
            // The action end also contributes nothing on the player side.
            return EffectUtils.Seq();
        }


        /// <summary>
        /// Public hook for other code to request an icon refresh when monster status may have
        /// changed. OnReactionAfter reaches the icons the same way.
        /// </summary>
        public void OnMayChangeStatus()
        {
            RefreshMonsterStatusIcons();
        }

        /// <summary>
        /// モンスターステータスアイコンを更新
        /// </summary>
        private void RefreshMonsterStatusIcons()
        {
            monsterStatusIconsController.RefreshIcons();
        }

        /// <summary>
        /// リアクション終了後に呼ぶ処理
        /// </summary>
        /// <returns></returns>
        private IEnumerator OnReactionAfter(BattleEffectControllerContainer bcc)
        {
            // The refresh happens synchronously on the first step, before the single yield.
            OnMayChangeStatus();
            yield return null;
        }
    }
}
