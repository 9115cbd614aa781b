/*
 * Stun status with no parameter effect; Apply passes the correction through unchanged, and
 * ResistStunStatus lists this type as the one it blocks.
 */
namespace Selririx.Moefan.Models.Battle.Status
{
	public class StunStatus : ExtraStatusBase
	{
		public StunStatus(bool isDuplicatable = false)
		{
			this.isDuplicatable = isDuplicatable;
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			return monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			return ExtraStatusSetting.CreateStun(201, "スタン");
		}
	}
}
