/*
 * Fills a result panel for a skill-heart bonus. The icon comes from the monster carried in the
 * bonus, and the text names the love level reached after the date, with level 5 or more shown as
 * the fixed max label. Initialize stores its arguments before filling either part.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Controllers.Common;

namespace Selririx.Moefan.Controllers.Date
{
	public class SkillHeartBonusResultController : SelririxMonoBehaviour
	{
		public Image monsterIcon;
		public Text description;

		private WrappedUserMonster before;
		private WrappedUserMonster after;
		private GotBonus skillHeartBonus;

		public void Initialize(
			WrappedUserMonster before,
			WrappedUserMonster after,
			GotBonus skillHeartBonus
		)
		{
			this.before = before;
			this.after = after;
			this.skillHeartBonus = skillHeartBonus;

			InitializeMonsterIcon();
			InitializeDescription();
		}

		public void Initialize(
			WrappedUserMonster before,
			WrappedUserMonster after
		)
		{
			Initialize(before, after, null);
		}

		void InitializeMonsterIcon()
		{
			// The icon is read from the bonus's own monster rather than from before or after, so
			// it relies on the three-argument Initialize supplying the bonus.
			UserMonster userMonster = skillHeartBonus.userMonster.monster;
			long imageId = userMonster.monster.GetBattleImageId();
			monsterIcon.overrideSprite = MonsterResourceManager.Instance.ReadIconImage(imageId);
		}

		void InitializeDescription()
		{
			MonsterLoveLevel loveLevel = this.after.UserMonster.currentLoveLevel;
			string loveLevelText = GetLevelText(loveLevel.level);
			description.text = string.Format("初めてこの娘との親愛度レベルが「{0}」になったため、\n神秘の妖精をプレゼント！", loveLevelText);
		}

		string GetLevelText(int level)
		{
			if (level >= 5) {
				return "俺の嫁";
			} else {
				return string.Format("{0}", level);
			}
		}

		public void Render(Action callback)
		{
		}
	}
}
