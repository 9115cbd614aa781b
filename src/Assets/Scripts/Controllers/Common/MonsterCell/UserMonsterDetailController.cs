/*
 * Fills a detail panel for one WrappedUserMonster: rarity, battle image, element icon, name, kind,
 * level, four stats and up to four skill panels. SetMonster computes everything in one pass, and
 * OnCloseButton invokes the onCloseListener subscribers before closing the window.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common.GlobalMenu;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
	public class UserMonsterDetailController : OverlayWindowContentController {
		public enum DisplayType {
			CurrentLevel,
			MaxLevel,
		}
		
		public RarityInfoController rarityInfoController;
		public Image mainVisualImage;
		public Image elementIconImage;
		public Text nameText;
		public Text kindText;
		public Text levelLabelText;
		public Text levelText;
		public Text lifePointText;
		public Text attackPowerText;
		public Text curePowerText;
		public Text speedText;
		public Color selectEnableColor;
		public Color selectDisableColor;
		public UserMonsterSkillDetailController leaderSkillDetailController;
		public UserMonsterSkillDetailController skill1DetailController;
		public UserMonsterSkillDetailController skill2DetailController;
		public UserMonsterSkillDetailController skill3DetailController;
		/// <summary>
		/// CurrentLevel shows "Lv." with the current and maximum level, while MaxLevel shows
		/// "MaxLv." with the maximum alone.
		/// </summary>
		public DisplayType displayType;
		
		private WrappedUserMonster wrappedUserMonster;
		
		/// <summary>
		/// Starts as an empty delegate so OnCloseButton can invoke it without a null check; the
		/// public event only adds handlers to it or removes them.
		/// </summary>
		private Action closeListener = () => { };
		public event Action onCloseListener {
			add {
				closeListener += value;
			}
			remove {
				closeListener -= value;
			}
		}
		
		/// <summary>
		/// Every text, image and skill panel is overwritten or toggled on each call, so the same
		/// panel can be reused for another monster.
		/// </summary>
		public void SetMonster(WrappedUserMonster wrappedUserMonster) {
			this.wrappedUserMonster = wrappedUserMonster;
			rarityInfoController.Rarity = this.wrappedUserMonster.Monster.rarity;
			rarityInfoController.Visibility = true;
			
			mainVisualImage.overrideSprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage(this.wrappedUserMonster.Monster.GetBattleImageId());
			AlbumMonsterDao albumMonsterDao = new AlbumMonsterDao();
			UserMonsterDao userMonsterDao = new UserMonsterDao();

			// Either DAO reporting ownership gives the enable color; otherwise the image is tinted
			// with the disable color.
			if (albumMonsterDao.IsOwnedByMonsterId(this.wrappedUserMonster.Monster.GetBattleImageId())
				|| userMonsterDao.IsOwnedByMonsterId(this.wrappedUserMonster.Monster.GetBattleImageId())) {
				mainVisualImage.color = selectEnableColor;
			} else {
				mainVisualImage.color = selectDisableColor;
			}
			
			elementIconImage.overrideSprite = SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.LoadElementIcon(this.wrappedUserMonster.Element, false);
			nameText.text = this.wrappedUserMonster.Monster.name;
			kindText.text = this.wrappedUserMonster.Monster.race;
			
			if (displayType == DisplayType.CurrentLevel) {
				levelLabelText.text = "Lv.";
				// Example: current level 12 of maximum 50 reads "12/50".
				levelText.text = "{0}/{1}".Formats(this.wrappedUserMonster.GetCurrentLevel().level, this.wrappedUserMonster.GetMaxLevel());
			} else {
				levelLabelText.text = "MaxLv.";
				levelText.text = "{0}".Formats(this.wrappedUserMonster.GetMaxLevel());
			}
			
			lifePointText.text = "{0}".Formats(this.wrappedUserMonster.LifePoint);
			attackPowerText.text = "{0}".Formats(this.wrappedUserMonster.AttackPower);
			curePowerText.text = "{0}".Formats(this.wrappedUserMonster.CurePower);
			speedText.text = "{0}".Formats(this.wrappedUserMonster.Speed);
			
			// Each skill panel is activated and initialized only when the monster defines that
			// skill, and is hidden otherwise; the leader skill is the only one initialized with
			// true.
			if (this.wrappedUserMonster.Monster.leaderSkill != null) {
				leaderSkillDetailController.gameObject.SetActive(true);
				UserSkill leaderSkill = UserSkill.CreateForLeaderSkill(this.wrappedUserMonster.UserMonster).Get();
				leaderSkillDetailController.Initialize(leaderSkill, true);
			} else {
				leaderSkillDetailController.gameObject.SetActive(false);
			}

			if (this.wrappedUserMonster.Monster.skill1 != null) {
				skill1DetailController.gameObject.SetActive(true);
				UserSkill skill = UserSkill.CreateForSkill(this.wrappedUserMonster.UserMonster, 1).Get();
				skill1DetailController.Initialize(skill, false);
			} else {
				skill1DetailController.gameObject.SetActive(false);
			}
			
			if (this.wrappedUserMonster.Monster.skill2 != null) {
				skill2DetailController.gameObject.SetActive(true);
				UserSkill skill = UserSkill.CreateForSkill(this.wrappedUserMonster.UserMonster, 2).Get();
				skill2DetailController.Initialize(skill, false);
			} else {
				skill2DetailController.gameObject.SetActive(false);
			}
			
			if (this.wrappedUserMonster.Monster.skill3 != null) {
				skill3DetailController.gameObject.SetActive(true);
				UserSkill skill = UserSkill.CreateForSkill(this.wrappedUserMonster.UserMonster, 3).Get();
				skill3DetailController.Initialize(skill, false);
			} else {
				skill3DetailController.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Subscribers are invoked before Close is called.
		/// </summary>
		public void OnCloseButton() {
			closeListener();
			Close();
		}
	}
}
