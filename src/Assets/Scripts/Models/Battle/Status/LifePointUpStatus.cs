/*
 * Battle status that raises life points by a fixed rate: Apply adds the rate to a blank correction
 * and merges it with the incoming one through the correction's + operator, and Setting supplies an
 * attack-buff display entry.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Status
{
	public class LifePointUpStatus : ExtraStatusBase
	{
		Rate rate = null;

		public LifePointUpStatus(int rate, bool isDuplicatable = false)
		{
			this.rate = new Rate(rate);
			this.isDuplicatable = isDuplicatable;
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			MonsterParameterCorrection correction = new MonsterParameterCorrection();
			correction.lifePoint += rate;
			return correction + monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			return ExtraStatusSetting.CreateAttackBuff(1, "最大体力UP");
		}
	}
}
