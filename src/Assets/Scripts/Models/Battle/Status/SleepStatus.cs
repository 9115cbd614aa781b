/*
 * Sleep status that changes no parameters; Apply passes the correction through and Setting uses
 * the same stun category as Stun and Poison.
 */
namespace Selririx.Moefan.Models.Battle.Status
{
	public class SleepStatus : ExtraStatusBase
	{
		public SleepStatus(bool isDuplicatable = false)
		{
			this.isDuplicatable = isDuplicatable;
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			return monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			return ExtraStatusSetting.CreateStun(204, "睡眠");
		}
	}
}
