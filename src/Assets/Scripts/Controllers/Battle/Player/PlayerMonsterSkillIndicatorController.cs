/*
 * Drives the row of skill lamps for the player's battle monster. Initialize stores the monster,
 * hooks OnPrepareAttack to its before-action listener, gives each lamp one skill in list order,
 * and then lights the lamps. A lamp is lit when the monster can use its skill and dimmed
 * otherwise, and OnChangeActivePoint recomputes this. Chant requests that match a lamp's skill
 * raise onChantOn or onChantOff. The chanting overlay image is shown and hidden on its own.
 */
using UnityEngine;
using Selririx.Moefan.Models.Battle;
using Selririx.Framework;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using System;
using Selririx.Moefan.Managers;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterSkillIndicatorController : SelririxMonoBehaviour
	{
		public List<PlayerMonsterSkillIndicatorLampController> lamps;
		public Image chantingOverlay;

		public event Action onChantOff = () => {};
		public event Action onChantOn = () => {};

		private BattleMonster playerMonster;

		void Awake()
		{
			TurnOffLamps();
		}

		public void Initialize(BattleMonster playerMonster)
		{
			this.playerMonster = playerMonster;
			this.playerMonster.onActionBeforeListener += OnPrepareAttack;

			// The index only advances when a lamp receives a skill. With 2 skills and 3 lamps,
			// lamps 0 and 1 get skills 0 and 1, and lamp 2 is hidden. The hidden lamp keeps no
			// skill, so HasSkill excludes it from every later pass.
			var index = 0;
			foreach (var lamp in lamps) {
				if (playerMonster.Skills.Count > index) {
					lamp.Initialize(playerMonster.Skills[index++]);
				}
				else {
					lamp.gameObject.SetActive(false);
				}
			}

			TurnOnLampsBeingAbleToUseSkill();
		}

		void TurnOffLamps()
		{
			lamps.ForEach(delegate(PlayerMonsterSkillIndicatorLampController lamp) {
				lamp.TurnOff();
			});
		}

		void TurnOnLampsBeingAbleToUseSkill()
		{
			// Two passes over the same lamps: the first lights lamps with usable skills, the
			// second dims the rest. Every lamp that has a skill ends in exactly one of the two
			// states.
			GetLampsHavingSkill().Filter(delegate(PlayerMonsterSkillIndicatorLampController lamp) {
				return playerMonster.CanSkillAttack(lamp.Skill);
			}).ForEach(delegate(PlayerMonsterSkillIndicatorLampController lamp) {
				lamp.TurnOn();
			});

			GetLampsHavingSkill().Filter(delegate(PlayerMonsterSkillIndicatorLampController lamp) {
				return !playerMonster.CanSkillAttack(lamp.Skill);
			}).ForEach(delegate(PlayerMonsterSkillIndicatorLampController lamp) {
				lamp.TurnOff();
			});
		}

		List<PlayerMonsterSkillIndicatorLampController> GetLampsHavingSkill()
		{
			return lamps.Filter(delegate(PlayerMonsterSkillIndicatorLampController lamp) {
				return lamp.HasSkill;
			});
		}

		public void UpdateRecastLamps()
		{
			GetLampsHavingSkill().ForEach(delegate(PlayerMonsterSkillIndicatorLampController lamp) {
				lamp.UpdateRecast();
			});
		}

		public void OnChangeActivePoint()
		{
			// Every lamp, including lamps with no skill, is turned off first. TurnOff also clears
			// each lamp's charged flag, then the usable lamps are lit again.
			TurnOffLamps();
			TurnOnLampsBeingAbleToUseSkill();
		}

		public void ChantOffLamps()
		{
			// Unlike ChantOffLamp, this raises onChantOff without checking for a matching lamp.
			onChantOff();
		}

		public void OnPrepareAttack(BattleMonsterAction action)
		{
			// Only actions that use a skill start a chant. onChantOn carries no argument, so
			// listeners cannot tell which lamp matched.
			if (action.IsUseSkill()) {
				ChantOnLamp(action.BattleSkill.Skill);
			}
		}

		void ChantOnLamp(UserSkill skill)
		{
			var lamp = FindLamp(skill);
			if (lamp != null)
				onChantOn();
		}

		public void ChantOffLamp(UserSkill skill)
		{
			var lamp = FindLamp(skill);
			if (lamp != null)
				onChantOff();
		}

		PlayerMonsterSkillIndicatorLampController FindLamp(UserSkill skill)
		{
			return GetLampsHavingSkill().Find(delegate(PlayerMonsterSkillIndicatorLampController lamp) {
				// Lamps are matched by comparing their BattleSkill's Skill with the given
				// UserSkill using ==. Lamps without a skill are filtered out first, so lamp.Skill
				// is never null here.
				return lamp.Skill.Skill == skill;
			});
		}

		public void ShowSkillChantingOverlay() {
			chantingOverlay.gameObject.SetActive(true);
		}

		public void HideSkillChantingOverlay() {
			chantingOverlay.gameObject.SetActive(false);
		}
	}
}
