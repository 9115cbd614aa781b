/*
 * Poison status that leaves parameter corrections unchanged and only carries an AbilityParameter,
 * exposed through GetParam, which also decides whether two poisons count as duplicates.
 */
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle.Status
{
	public class PoisonStatus : ExtraStatusBase
	{
		AbilityParameter parameter = null;

		public PoisonStatus(AbilityParameter parameter, bool isDuplicatable = false)
		{
			this.parameter = parameter;
			this.isDuplicatable = isDuplicatable;
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			return monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			return ExtraStatusSetting.CreateStun(203, "毒");
		}

		public AbilityParameter GetParam()
		{
			return this.parameter;
		}

		public override bool IsDuplicate(ExtraStatus extraStatus)
		{
			// Two poisons are duplicates only when the base check passes and both parameters agree
			// on IsDefenseThrough, so a defense-piercing poison and a normal one are not
			// duplicates of each other.
			bool b = base.IsDuplicate(extraStatus);
			if (b)
			{
				PoisonStatus status = extraStatus as PoisonStatus;
				return this.GetParam().IsDefenseThrough == status.GetParam().IsDefenseThrough;
			}
			return false;
		}
	}
}
