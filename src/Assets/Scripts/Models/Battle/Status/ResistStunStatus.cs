/*
 * Resist status with no parameter effect whose ResistType returns a fresh one-element list naming
 * only StunStatus, the type that ResistDebuffStatus leaves out.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status
{
	public class ResistStunStatus : ExtraStatusBase
	{
		public ResistStunStatus(bool isDuplicatable = false)
		{
			this.isDuplicatable = isDuplicatable;
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			return monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			return ExtraStatusSetting.CreateResist(10, "スタン無効");
		}

		public List<Type> ResistType()
		{
			List<Type> types = new List<Type>();
			types.Add(typeof(StunStatus));
			return types;
		}
	}
}
