/*
 * Builds the effects shown for a player monster's actions by implementing the
 * BattleEffectController hooks: cut-in, chain banners, an enlarged mug shot when an action begins,
 * reactions, and cleanup when it ends. Most hooks run a private coroutine through Exec(). Hooks
 * that have nothing to show return an empty EffectUtils.Seq(). Initialize must run first because
 * the hooks read the monster, the prefabs and monsterPosition set there. ActionEnd also deals
 * poison damage after a non-skill action and adds the team controller's reaction effects for it.
 */
using System;
using System.Collections;
using UnityEngine;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Views.Battle;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerBattleEffectController : BattleEffectController
	{
		/// <summary>
		/// This is the wait before the attack pose is shown; 0 skips the wait.
		/// </summary>
		private float enlargeMugShotBeforeTime = 0.0f;

		private PlayerBattleMonster monster;
		private PlayerMonsterController playerMonsterControlller;
		private PlayerMonsterMugShotController playerMonsterMugShotController;
		private PlayerMonsterSkillIndicatorController playerMonsterSkillIndicatorController;
		private MonsterSkillEffectController monsterSkillEffectController;
		private GameObject playerMonsterAttackPosePrefab;
		private GameObject chainStartEffectPrefab;
		private GameObject chainCountEffectPrefab;
		private Canvas overlayEffectCanvas;
		private MonsterPosition monsterPosition;

		public void Initialize(PlayerBattleMonster monster,
			PlayerMonsterController playerMonsterControlller,
			PlayerMonsterMugShotController playerMonsterMugShotController,
			PlayerMonsterSkillIndicatorController playerMonsterSkillIndicatorController,
			MonsterSkillEffectController monsterSkillEffectController,
			GameObject playerMonsterAttackPosePrefab,
			GameObject chainStartEffectPrefab,
			GameObject chainCountEffectPrefab,
			Canvas overlayEffectCanvas)
		{
			this.monster = monster;
			this.playerMonsterControlller = playerMonsterControlller;
			this.playerMonsterMugShotController = playerMonsterMugShotController;
			this.playerMonsterSkillIndicatorController = playerMonsterSkillIndicatorController;
			this.monsterSkillEffectController = monsterSkillEffectController;
			this.playerMonsterAttackPosePrefab = playerMonsterAttackPosePrefab;
			this.chainStartEffectPrefab = chainStartEffectPrefab;
			this.chainCountEffectPrefab = chainCountEffectPrefab;
			this.overlayEffectCanvas = overlayEffectCanvas;
			var imageName = MonsterResourceManager.Instance.ReadShortCutInSetting(monster.Param.Monster.GetBattleImageId());
			// The position data is loaded once here, and CutIn uses it for where the cut-in sits
			// and how large it is.
			monsterPosition = BattleResourceManager.Instance.LoadMonsterPosition(monster.Param.Monster.GetBattleImageId());
		}

		public override Effect CutIn(BattleEffectControllerContainer becc, ActionResult actionResult)
		{
			var sprite = MonsterResourceManager.Instance.ReadBattleImage(monster.Param.Monster.GetBattleImageId());
			AudioClip voiceClip = null;

			if (actionResult.Skill != null)
			{
				// count ends as the 1-based position of the matching skill. If the match is the
				// third skill, two mismatches raise it from 1 to 3. With no match it becomes
				// Skills.Count + 1.
				int count = 1;
				monster.Skills.Find(s => {
					if (s.Skill != actionResult.Skill){
						count++;
						return false;
					}
					return true;
				});
				// Position 2 maps to Skill2, position 3 to Skill3, and every other position to
				// Skill1.
				VoiceType voiceType = VoiceType.Skill1;
				if (count == 2)
					voiceType = VoiceType.Skill2;
				else if (count == 3)
					voiceType = VoiceType.Skill3;
			}

			// The cut-in is centred on the middle of the large position rectangle and takes its
			// size.
			return monsterSkillEffectController.DoCutIn(actionResult.Skill, voiceClip, monster.Param.Element, sprite, (monsterPosition.Large().MiddleCenter()), monsterPosition.Large().Size()).Exec();
		}

		public override Effect Chain(ActionResult actionResult)
		{
			if (actionResult.Action.UseChainSkill())
			{
				// A chain of 1 shows the start banner and a chain above 1 shows the counter.
				// Chains of 0 or less fall through to an empty sequence.
				int chain = actionResult.Action.ChainSkill.GetChain();

				if (chain == 1)
					return ChainStartEffect().Exec();
				else if (chain > 1)
					return ChainCountEffect(chain).Exec();
			}

			return EffectUtils.Seq();
		}

		public override Effect ActionBegin(BattleEffectControllerContainer becc, ActionResult actionResult)
		{
			return EffectUtils.Sync(EnlargeMugShotAttack().Exec());
		}

		public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
		{
			// The hit counts as critical if any one damage detail is critical.
			bool isCritical = attackResult.DamageDetails.Exists(l => l.IsCritical);
			// DoEffect comes from the base class. The lambda it receives calls the Reaction
			// overload that matches this result type.
			return DoEffect(becc, abilityParameter, becd => becd.Reaction(becc, abilityParameter, attackResult), isCritical).Exec();
		}

		public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
		{
			return DoEffect(becc, abilityParameter, t => t.Reaction(becc, abilityParameter, recoverResult), false).Exec();
		}

		public override Effect Action(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
		{
			return DoEffect(becc, abilityParameter, t => t.Reaction(becc, abilityParameter, extraStatusChangeResult), false).Exec();
		}

		public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
		{
			return EffectUtils.Seq();
		}

		public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
		{
			return EffectUtils.Seq();
		}

		public override Effect Reaction(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
		{
			// Of the three reactions, only an extra-status change shows anything on this side, and
			// only the bind display while the monster is bound.
			if (monster.IsBind())
			{
				return playerMonsterControlller.ShowBind().Exec();
			}
			else
			{
				return EffectUtils.Seq();
			}
		}

		public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, AttackResult attackResult)
		{
			// Every ReactionEnd overload only refreshes the team status display through
			// OnReactionAfter.
			return EffectUtils.Seq(OnReactionAfter(becc).Exec());
		}

		public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, RecoverResult recoverResult)
		{
			return EffectUtils.Seq(OnReactionAfter(becc).Exec());
		}

		public override Effect ReactionEnd(BattleEffectControllerContainer becc, AbilityParameter abilityParameter, ExtraStatusChangeResult extraStatusChangeResult)
		{
			return EffectUtils.Seq(OnReactionAfter(becc).Exec());
		}

		public override Effect ActionEnd(BattleEffectControllerContainer becc, ActionResult actionResult)
		{
			var effects = EffectUtils.Seq();
			effects.Add(OnDoEffectAfter(becc, actionResult).Exec());
			// Poison ticks only after actions without a skill. Life is checked for each entry, so
			// once an earlier entry kills the monster the later entries are skipped.
			if (actionResult.Skill == null && monster.IsPoison())
			{
				var teamEffectController = becc.GetPlayerTeamBattleEffectController();
				monster.GetPoisonStatus().ForEach(l => {
					if (monster.IsAlive())
					{
						var abilityParameter = l.AbilityParameter;
						// Each entry deals fixed damage with its own power and defense-through
						// flag to its TargetObject.
						AttackResult ar = abilityParameter.TargetObject.ReceiveFixedAttack(monster, abilityParameter.Power, abilityParameter.IsDefenseThrough);
						effects.Add(teamEffectController.Reaction(becc, abilityParameter, ar));
						ActionDetail ad = ActionDetail.CreateForAttack(ar, abilityParameter);
						effects.Add(teamEffectController.ReactionEnd(becc, abilityParameter, ad.AttackResult));	
					}
				});
			}

			// The lamps update when ActionEnd is called, before the returned effects have played.
			playerMonsterSkillIndicatorController.UpdateRecastLamps();
			return effects;
		}

		private IEnumerator ChainStartEffect()
		{
			AudioManager.PlayForSE(SEKey.BoaSE1);
			overlayEffectCanvas.gameObject.AppendChild(Instantiate(chainStartEffectPrefab), false);
			yield break;
		}

		private IEnumerator ChainCountEffect(int count)
		{
			// The counter is initialized with the chain count before it is attached to the overlay
			// canvas.
			var obj = (GameObject)Instantiate(chainCountEffectPrefab);
			ChainCountEffectController controller = obj.GetComponent<ChainCountEffectController>();
			controller.Initialize(count);
			AudioManager.PlayForSE(SEKey.BoaSE1);
			overlayEffectCanvas.gameObject.AppendChild(obj, false);
			yield break;
		}

		private IEnumerator EnlargeMugShotAttack()
		{
			var icon = MonsterResourceManager.Instance.ReadBattleAttackIconImage(monster.Param.Monster.GetBattleImageId());
			// Stepping the inner enumerator by hand yields each of its values, so the caller waits
			// through the whole enlarge animation.
			var e = EnlargeMugShot(icon);
			while (e.MoveNext())
			{
				yield return e.Current;
			}
		}

		private IEnumerator EnlargeMugShot(Sprite sprite)
		{
			if (enlargeMugShotBeforeTime > 0.0f)
			{
				yield return new WaitForSeconds(enlargeMugShotBeforeTime);
			}
			// The pose is moved under the mug shot's parent and onto its position, and it is made
			// the last sibling so it draws over the mug shot. It is destroyed once Enlarge
			// finishes.
			var effect = InstantiateAsChild(playerMonsterAttackPosePrefab);
			effect.transform.SetParent(playerMonsterMugShotController.transform.parent.transform, false);
			effect.transform.position = playerMonsterMugShotController.transform.position;
			effect.transform.SetAsLastSibling();
			var controller = effect.GetComponent<PlayerMonsterAttackPoseController>();

			var enlarge = controller.Enlarge(sprite);
			while (enlarge.MoveNext())
			{
				yield return enlarge.Current;
			}

			Destroy(effect);
		}

		public IEnumerator ResetMugShot()
		{
			var e = playerMonsterMugShotController.ResetMonsterIcon();
			while (e.MoveNext())
			{
				yield return e.Current;
			}
		}

		public IEnumerator OnDoEffectAfter(BattleEffectControllerContainer bcc, ActionResult actionResult)
		{
			// The chant lamp is turned off only for skill actions, then the status is refreshed
			// before the mug shot resets.
			if (actionResult.Skill != null)
				playerMonsterSkillIndicatorController.ChantOffLamp(actionResult.Skill);

			bcc.GetPlayerTeamBattleEffectController().OnMayChangeStatus();
			var e = ResetMugShot();
			while (e.MoveNext())
			{
				yield return e.Current;
			}
			yield return new WaitForEndOfFrame();
		}

		public IEnumerator OnReactionAfter(BattleEffectControllerContainer bcc)
		{
			bcc.GetPlayerTeamBattleEffectController().OnMayChangeStatus();
			// Yielding once makes this a coroutine that finishes in one step after the refresh.
			yield return null;
		}
	}
}
