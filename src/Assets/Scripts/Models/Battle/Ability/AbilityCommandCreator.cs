/*
 * Maps a skill's ability kind to the AbilityCommand that executes it. Plain, fixed, ratio and
 * cure-power attacks and heals each get their own command. The two dispels share one command,
 * parameterised by the AbilityType they remove. Every listed buff or debuff goes to
 * AddedExtraStatusAbiliityCommand with the ability passed on. Any other value, including
 * ChainTimeUp, returns null, so callers must handle a missing command.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;


namespace Selririx.Moefan.Models.Battle.Ability
{
	public class AbilityCommandCreator
	{
		public AbilityCommandCreator()
		{
		}

		public static AbilityCommand Create(SkillParameter.Ability ability)
		{
			switch (ability)
			{
			case SkillParameter.Ability.Attack:
				return new AttackAbilityCommand();
			case SkillParameter.Ability.FixedAttack:
				return new FixedAttackAbilityCommand();
				
			case SkillParameter.Ability.RatioAttack:
				return new RatioAttackAbilityCommand();
			case SkillParameter.Ability.CurePowerAttack:
				return new CurePowerAttackAbilityCommand();
			case SkillParameter.Ability.Heal:
				return new HealAbilityCommand();
			case SkillParameter.Ability.DispelDebuff:
				// DispelDebuff passes AbilityType.Debuff, the kind of status removed, not
				// AbilityType.DispelDebuff.
				return new DispelExtraStatusCommand(AbilityType.Debuff);
			case SkillParameter.Ability.DispelBuff:
				return new DispelExtraStatusCommand(AbilityType.Buff);
			case SkillParameter.Ability.AttackUp:
			case SkillParameter.Ability.CurePowerUp:
			case SkillParameter.Ability.SpeedUp: 
			case SkillParameter.Ability.LifePointUp:
			case SkillParameter.Ability.ResistUp:
			case SkillParameter.Ability.AttackDown:
			case SkillParameter.Ability.CurePowerDown:
			case SkillParameter.Ability.SpeedDown:
			case SkillParameter.Ability.ResistExtraStatus:
			case SkillParameter.Ability.ResistStun:
			case SkillParameter.Ability.Poison:
			case SkillParameter.Ability.Stun:
			case SkillParameter.Ability.Sleep:
			case SkillParameter.Ability.Silence:
			case SkillParameter.Ability.Barrier:
			case SkillParameter.Ability.Bind:
				// Each call returns a new command holding the ability, which later picks the
				// concrete ExtraStatus.
				return new AddedExtraStatusAbiliityCommand(ability);
			default:
				return null;
			}
		}
	}
}
