/*
 * Shows a love-level result: the monster icon, the before and after levels, the skill slots as
 * they were before the date, and optionally an animated skill unlock. Initialize fills the static
 * parts from its arguments. Render then runs a timed coroutine that plays the result sound and
 * text effect, unlocks the slot matching the bonus, reveals the skill name and calls back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;
using TextFx;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Controllers.Common;

namespace Selririx.Moefan.Controllers.Date
{
	public class LoveLevelResultController : SelririxMonoBehaviour
	{
		public Image monsterIcon;
		public Text beforeLevelText;
		public Text afterLevelText;
		public List<SkillIconCellController> skillIconCellControllers;
		public SkillIconCellController leaderSkillIconCellController;
		public GameObject skillBonusObject;
		public Text skillBonusText;
		public GameObject skillOpenPrefab;
		public TextFxNative textEffect;

		/// <summary>
		/// The before state drives the icon and the skill slots; the after state only sets the
		/// after-level text.
		/// </summary>
		private WrappedUserMonster before;
		private WrappedUserMonster after;
		private GotBonus skillBonus;

		public void Initialize(
			WrappedUserMonster before,
			WrappedUserMonster after,
			GotBonus skillBonus
		)
		{
			this.before = before;
			this.after = after;
			this.skillBonus = skillBonus;

			InitializeMonsterIcon();
			InitializeLevel();
			InitializeSkillIcons();
			InitializeSkillBonus();
		}

		public void Initialize(
			WrappedUserMonster before,
			WrappedUserMonster after
		)
		{
			// With no bonus, Render skips the unlock and keeps the skill name panel hidden.
			Initialize(before, after, null);
		}

		void InitializeMonsterIcon()
		{
			long imageId = this.before.UserMonster.monster.GetBattleImageId();
			monsterIcon.overrideSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(imageId);
		}

		void InitializeLevel()
		{
			beforeLevelText.text = GetLevelText(this.before.UserMonster.currentLoveLevel.level);
			afterLevelText.text = GetLevelText(this.after.UserMonster.currentLoveLevel.level);
		}

		void InitializeSkillIcons()
		{
			// skillIconCellControllers needs at least as many entries as before.Skills, since each
			// skill goes into the slot with the same index.
			List<UserSkill> skills = this.before.Skills;
			for (int i = 0; i < skills.Count; i++) {
				UserSkill skill = skills[i];
				SkillIconCellController skillIconCellController = this.skillIconCellControllers[i];
				skillIconCellController.SetSkill(skill);
			}

			this.before.LeaderSkill.Each(s => {
				this.leaderSkillIconCellController.SetSkill(s);
			});
		}

		void InitializeSkillBonus()
		{
			// Stays hidden until RenderSkillName runs with a bonus.
			this.skillBonusObject.SetActive(false);
		}

		string GetLevelText(int level)
		{
			// Level 5 or more shows the fixed max label instead of a number; for example, 4 gives
			// "4".
			if (level >= 5) {
				return "俺の嫁";
			} else {
				return string.Format("{0}", level);
			}
		}

		public void Render(Action callback)
		{
			StartCoroutine(RenderCoroutine(callback));
		}

		/// <summary>
		/// Timeline: wait 0.3 seconds, play the sound and text effect, then wait 1.5 seconds. With
		/// no bonus the callback runs at about 1.8 seconds; with a bonus the unlock adds 0.25
		/// seconds.
		/// </summary>
		public IEnumerator RenderCoroutine(Action callback)
		{
			yield return new WaitForSeconds(0.3f);

			AudioManager.PlayForSE(AudioResourceManager.Instance.ReadME(MEKey.GachaFinish));
			this.textEffect.AnimationManager.PlayAnimation(() => {});

			yield return new WaitForSeconds(1.5f);

			SkillIconCellController cellController = null;
			if (this.skillBonus == null) {
				RenderSkillName();
				callback();
				yield break;
			}
			// Skill2Open and Skill3Open map to indexes 1 and 2 of the regular slots, and
			// Skill4Open to the leader slot. Any other kind throws from inside the coroutine.
			switch (this.skillBonus.GetKind()) {
				case GotBonus.Kind.Skill2Open:
					cellController = this.skillIconCellControllers[1];
					break;
				case GotBonus.Kind.Skill3Open:
					cellController = this.skillIconCellControllers[2];
					break;
				case GotBonus.Kind.Skill4Open:
					cellController = this.leaderSkillIconCellController;
					break;
				default:
					throw new InvalidEnumArgumentException("unsupported bonus");
			}

			RenderUnlockSkill(cellController, () => {
				RenderSkillName();
				callback();
			});
		}

		void RenderUnlockSkill(SkillIconCellController cellController, Action callback)
		{
			StartCoroutine(RenderUnlockSkillCoroutine(cellController, callback));
		}

		/// <summary>
		/// The particle is parented under the cell before the sound plays. The slot is unlocked
		/// 0.25 seconds later, just before the callback.
		/// </summary>
		IEnumerator RenderUnlockSkillCoroutine(SkillIconCellController cellController, Action callback)
		{
			GameObject particle = Instantiate(this.skillOpenPrefab);
			cellController.gameObject.AppendChild(particle, false);

			AudioManager.PlayForSE(SEKey.GachaSE4);

			yield return new WaitForSeconds(0.25f);

			cellController.SetLocked(false);

			callback();
		}

		/// <summary>
		/// The name comes from the before monster's definition for the slot the bonus opened, the
		/// same slot RenderCoroutine unlocked.
		/// </summary>
		void RenderSkillName()
		{
			if (this.skillBonus == null) {
				skillBonusObject.SetActive(false);
				return;
			} else {
				skillBonusObject.SetActive(true);
				switch (this.skillBonus.GetKind()) {
					case GotBonus.Kind.Skill2Open:
						skillBonusText.text = this.before.UserMonster.monster.skill2.name;
						break;
					case GotBonus.Kind.Skill3Open:
						skillBonusText.text = this.before.UserMonster.monster.skill3.name;
						break;
					case GotBonus.Kind.Skill4Open:
						skillBonusText.text = this.before.UserMonster.monster.leaderSkill.name;
						break;
					default:
						throw new InvalidEnumArgumentException("unsupported bonus");
				}
			}
		}
	}
}
