/*
 * Fills the header for the current player monster: its mug shot, its element icon, and up to three
 * lamp pairs. Each pair shows the same sprite, and the "Main" image's fill amount is set from the
 * matching skill's recast rate. Pairs beyond the number of supplied sprites are hidden.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerSkillCurrentMonsterController : SelririxMonoBehaviour
	{
		public Image mugShot;
		public Image elementIcon;
		public Image skillIndicatorLamp1;
		public Image skillIndicatorLamp2;
		public Image skillIndicatorLamp3;
		public Image skillIndicatorLampMain1;
		public Image skillIndicatorLampMain2;
		public Image skillIndicatorLampMain3;

		private BattleMonster playerMonster;

		public void Initialize(PlayerSkillCurrentMonster playerSkillCurrentMonster, BattleMonster playerMonster)
		{
			this.playerMonster = playerMonster;
			mugShot.sprite = playerSkillCurrentMonster.MugShot;
			elementIcon.sprite = playerSkillCurrentMonster.ElementIcon;

			SetLamp(skillIndicatorLamp1, skillIndicatorLampMain1, playerSkillCurrentMonster, 1);
			SetLamp(skillIndicatorLamp2, skillIndicatorLampMain2, playerSkillCurrentMonster, 2);
			SetLamp(skillIndicatorLamp3, skillIndicatorLampMain3, playerSkillCurrentMonster, 3);
		}

		private void SetLamp(Image lamp, Image lampMain, PlayerSkillCurrentMonster playerSkillCurrentMonster, int index)
		{
			// The index is 1-based. Index 3 maps to skillIndex 2 and is shown only when at least 3
			// sprites exist.
			var skillIndex = index - 1;

			if (playerSkillCurrentMonster.SkillIndicatorLampSprites.Count > skillIndex) {
				lamp.gameObject.SetActive(true);
				lampMain.gameObject.SetActive(true);
				lamp.sprite = playerSkillCurrentMonster.SkillIndicatorLampSprites[skillIndex];
				lampMain.sprite = playerSkillCurrentMonster.SkillIndicatorLampSprites[skillIndex];

				// Sprites and skills share positions, so the monster needs a skill at every
				// position that has a sprite.
				var playerBattleSkill = playerMonster.Skills[skillIndex];
				// Unity clamps fillAmount to the range 0 to 1.
				lampMain.fillAmount = playerBattleSkill.GetRecastRate();
			}
			else {
				lampMain.gameObject.SetActive(false);
				lamp.gameObject.SetActive(false);
			}
		}
	}
}
