/*
 * Status that changes no parameters and instead lists, through ResistType, the status types it
 * blocks; Setting gives it a resist-style display entry.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle.Status
{
	public class ResistDebuffStatus : ExtraStatusBase
	{
		public ResistDebuffStatus(bool isDuplicatable = false)
		{
			this.isDuplicatable = isDuplicatable;
		}

		public override MonsterParameterCorrection Apply(MonsterParameterCorrection monsterParameterCorrection)
		{
			return monsterParameterCorrection;
		}

		public override ExtraStatusSetting Setting()
		{
			return ExtraStatusSetting.CreateResist(9, "状態異常無効");
		}

		public List<Type> ResistType()
		{
			// Builds a new list on every call holding seven types; StunStatus is not among them,
			// as ResistStunStatus covers it.
			List<Type> types = new List<Type>();
			types.Add(typeof(AttackDownStatus));
			types.Add(typeof(ActiveSpeedDownStatus));
			types.Add(typeof(CurePowerDownStatus));
			types.Add(typeof(BindStatus));
			types.Add(typeof(PoisonStatus));
			types.Add(typeof(SleepStatus));
			types.Add(typeof(SilenceStatus));
			return types;
		}
	}
}
