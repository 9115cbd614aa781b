/*
 * Fills a stone-bonus result panel with the amount from the bonus and a message built from the
 * after monster's race and that same amount.
 */
using System;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common;

namespace Selririx.Moefan.Controllers.Date
{
	public class StoneBonusResultController : SelririxMonoBehaviour
	{
		public Text value;
		public Text description;

		private WrappedUserMonster before;
		private WrappedUserMonster after;
		private GotBonus stoneBonus;

		public void Initialize(
			WrappedUserMonster before,
			WrappedUserMonster after,
			GotBonus stoneBonus
		)
		{
			this.before = before;
			this.after = after;
			this.stoneBonus = stoneBonus;

			InitializeValue();
			InitializeDescription();
		}

		public void Initialize(
			WrappedUserMonster before,
			WrappedUserMonster after
		)
		{
			Initialize(before, after, null);
		}

		void InitializeValue()
		{
			// The bonus value gets an x prefix, so a value of 50 shows as x50.
			value.text = string.Format("x{0}", this.stoneBonus.value);
		}

		void InitializeDescription()
		{
			string monsterRace = this.after.UserMonster.monster.race;
			string stoneValue = this.stoneBonus.value;
			// The race and the stone value fill the two placeholders in that order, both taken
			// from the post-date data.
			description.text = "あなたは初めてこの娘との絆を極限まで高めました！\n{0}は紛れもなくあなたの嫁です！\nお祝いとして魔鉱石{1}個をプレゼント！".Formats(monsterRace, stoneValue);
		}

		public void Render(Action callback)
		{
		}
	}
}
