/*
 * Fills a monster status panel from one WrappedUserMonster: its name, icon cell, level and love
 * progress bars, base stats, bonus stats, and skill icons with detail views. Awake caches the
 * tween player, which FadeIn later plays with the "In" clip. Initialize builds the combined icon
 * list that ClearSkillIconSelected walks, so that method needs Initialize to have run first. Each
 * progress slider runs from the current level's exp to the next level's exp and is shown full once
 * no next level exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Views.UI.PopupWindow;

namespace Selririx.Moefan.Controllers.Common.MonsterGet
{
	public class MonsterStatusController : SelririxMonoBehaviour {
		
		/* field */
		
		public Selririx.Moefan.Controllers.Common.MonsterCell.UserMonsterCellController userMonsterCellController;
		
		public Text monsterNameValue;
		
		public Slider levelExpSlider;
		
		public Text levelValue;
		
		public Text loveLevelValue;
		
		public Text loveExpValue;
		
		public GameObject loveObject;
		
		public Slider loveExpSlider;
		
		public Text lifePointValue;
		
		public Text attackPowerValue;
		
		public Text curePowerValue;
		
		public Text speedValue;
		
		public Text lifePointPlusValue;
		
		public Text attackPowerPlusValue;
		
		public Text curePowerPlusValue;
		
		public Text speedPlusValue;
		
		public List<SkillIconCellController> skillIconControllers;
		
		public SkillIconCellController leaderSkillIconController;
		
		public List<Selririx.Moefan.Controllers.Common.MonsterCell.UserMonsterSkillDetailController> skillDetailControllers;
		
		public Selririx.Moefan.Controllers.Common.MonsterCell.UserMonsterSkillDetailController leaderSkillDetailController;
		
		/* method */
		
		private void Awake() {
			tweenPlayer = GetComponent<BasicTweenPlayer>();
		}

		
		/// <summary>
		/// Each call rebuilds allSkillIconControllers and rewrites every bound widget from the
		/// given monster.
		/// </summary>
		public void Initialize(WrappedUserMonster userMonster) {
			// The leader icon is appended after the regular icons so that deselecting covers it
			// too.
			allSkillIconControllers = new List<SkillIconCellController>();
			allSkillIconControllers.AddRange(skillIconControllers);
			allSkillIconControllers.Add(leaderSkillIconController);

			monsterNameValue.text = "{0}".Formats(userMonster.UserMonster.monster.name);

			userMonsterCellController.AutoImageLoad = true;
			userMonsterCellController.SetMonster(userMonster);
			userMonsterCellController.MarkableProtect = false;
			userMonsterCellController.MarkableFavorite = false;
			userMonsterCellController.InfoType = UserMonsterCellController.Info.Rarity;

			string levelText = userMonster.UserMonster.level.ToString();
			Option<MonsterLevel> nextLevelOption = userMonster.GetNextLevel();
			// With no next level the label reads "MAX" and the slider value is set to 1; the
			// slider's range is not changed in this branch.
			if (!nextLevelOption.IsDefined()) {
				levelText = "MAX";
				levelExpSlider.value = 1f;
			} else {
				// Example: if the current level starts at 100 exp, the next starts at 250, and the
				// monster has 175 exp, the slider shows half full.
				levelExpSlider.minValue = userMonster.GetCurrentLevel().exp;
				levelExpSlider.maxValue = nextLevelOption.GetOrException(null).exp;
				levelExpSlider.value = userMonster.UserMonster.exp;
			}
			levelValue.text = levelText;

			// Only Normal monsters show the love section; every other category hides loveObject
			// entirely.
			if (userMonster.UserMonster.monster.GetCategory() == Monster.Category.Normal) {
				loveLevelValue.text = GetLoveLevelText(userMonster.UserMonster.currentLoveLevel.level);
				loveExpValue.text = userMonster.GetCurrentRemainExpToNextLoveLevel().ToString();

				MonsterLoveLevel currentLoveLevel = userMonster.UserMonster.currentLoveLevel;
				Option<MonsterLoveLevel> nextLoveLevelOption = userMonster.UserMonster.NextLoveLevel;
				// At the top love level the range is forced to 0..1 with value 1, so the bar reads
				// full.
				if (!nextLoveLevelOption.IsDefined()) {
					loveExpSlider.minValue = 0f;
					loveExpSlider.maxValue = 1f;
					loveExpSlider.value = 1f;
				} else {
					MonsterLoveLevel nextLoveLevel = nextLoveLevelOption.GetOrException(null);
					loveExpSlider.minValue = currentLoveLevel.exp;
					loveExpSlider.maxValue = nextLoveLevel.exp;
					loveExpSlider.value = userMonster.UserMonster.loveExp;
				}
			} else {
				loveObject.SetActive(false);
			}

			lifePointValue.text = userMonster.LifePoint.ToString();
			attackPowerValue.text = userMonster.AttackPower.ToString();
			curePowerValue.text = userMonster.CurePower.ToString();
			speedValue.text = userMonster.Speed.ToString();

			lifePointPlusValue.text = userMonster.UserMonster.lifePointPlus.ToString();
			attackPowerPlusValue.text = userMonster.UserMonster.attackPowerPlus.ToString();
			curePowerPlusValue.text = userMonster.UserMonster.curePowerPlus.ToString();
			speedPlusValue.text = userMonster.UserMonster.speedPlus.ToString();

			List<UserSkill> skills = userMonster.Skills;
			// Icons and detail views are matched to skills by index, so each list needs at least
			// as many entries as the monster has skills.
			for (int i = 0; i < skills.Count; i++) {
				UserSkill skill = skills[i];
				skillIconControllers[i].SetSkill(skill);
				skillDetailControllers[i].Initialize(skill, false);
			}

			// Each runs the lambda only when a leader skill is present; otherwise the leader
			// controllers keep whatever they showed before.
			userMonster.LeaderSkill.Each((UserSkill s) => {
				leaderSkillIconController.SetSkill(s);
				leaderSkillDetailController.Initialize(s, true);
			});
		}
		
		private List<SkillIconCellController> allSkillIconControllers;


		/// <summary>
		/// Levels 5 and above show a fixed label instead of the number, so 4 gives "4" and 7 gives
		/// the label.
		/// </summary>
		private string GetLoveLevelText(int level) {
			if (level >= 5) {
				return "俺の嫁";
			}
			return level.ToString();
		}
		
		/// <summary>
		/// The callback is handed to the tween player, which decides when to invoke it.
		/// </summary>
		public void FadeIn(System.Action callback) {
			tweenPlayer.Play("In", callback);
		}


		private void ClearSkillIconSelected() {
			allSkillIconControllers.ForEach((SkillIconCellController c) => {
				c.SetSelected(false);
			});
		}
		
		/// <summary>
		/// Set in Awake from a component on the same GameObject.
		/// </summary>
		private Selririx.Moefan.Views.Tween.Player.Impl.BasicTweenPlayer tweenPlayer;
	}
}
