/*
 * Outcome of a finished date: gains, bonuses, user and monster before-and-after snapshots,
 * treasure and the spot; the result string maps to Good or Great.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Entities
{
	public class DateFinishResult : BaseEntity
	{
		public enum Result
		{
			Good, Great
		}
		public string result;
		public long gotMonsterLoveExp;
		public long gotMonsterExp;
		public long gotGold;
		public List<GotBonus> gotBonuses;
		public long playScenarioLevel;
		public User beforeUser;
		public User afterUser;
		public UserMonster beforeUserMonster;
		public UserMonster afterUserMonster;
		public List<GotUserMonster> treasureUserMonsters;
		public int treasureQuestPoint;
		public DateSpot dateSpot;

		public Option<long> PlayScenarioLevel
		{
			get
			{
				// Zero becomes None; any other value, negatives included, is wrapped in Some.
				if (this.playScenarioLevel == 0)
				{
					return new None<long>();
				}
				return new Some<long>(this.playScenarioLevel);
			}
		}

		public Result GetResult()
		{
			return GetResult(this.result);
		}

		public static Result GetResult(string name)
		{
			// Exact, case-sensitive match on the two names; anything else throws with the
			// offending string.
			switch (name)
			{
				case "Good":
					return Result.Good;
				case "Great":
					return Result.Great;
				default:
					throw new InvalidEnumArgumentException(name);
			}
		}
	}
}
