/*
 * Silence status with no parameter effect; Apply returns the incoming correction as is and Setting
 * builds its silence display entry.
 */
namespace Selririx.Moefan.Models.Battle.Status
{
	public class SilenceStatus : ExtraStatusBase
	{
		public SilenceStatus(bool isDuplicatable = false)
		{
			this.isDuplicatable = isDuplicatable;
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			return monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			return ExtraStatusSetting.CreateSilence(202, "沈黙");
		}
	}
}
