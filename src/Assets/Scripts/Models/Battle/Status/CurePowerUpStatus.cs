/*
 * Battle status that raises cure power by a fixed rate: Apply adds the rate to a blank correction
 * and merges it with the incoming one through the correction's + operator, and Setting supplies
 * its attack-buff display entry.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Status
{
	public class CurePowerUpStatus : ExtraStatusBase
	{
		Rate rate = null;

		public CurePowerUpStatus(int rate, bool isDuplicatable = false)
		{
			this.rate = new Rate(rate);
			this.isDuplicatable = isDuplicatable;
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			MonsterParameterCorrection correction = new MonsterParameterCorrection();
			correction.curePower += rate;
			return correction + monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			return ExtraStatusSetting.CreateAttackBuff(8, "回復力UP");
		}
	}
}
