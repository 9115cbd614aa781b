/*
 * Classifies each ability kind into the AbilityType used to pick commands and effect names: heal,
 * buff, debuff, or one of the two dispels. The four attack kinds and any unlisted value fall
 * through to Attack. A new ability kind therefore counts as Attack until it gets a case.
 */
using Selririx.Moefan.Models.Entities;


namespace Selririx.Moefan.Models.Battle.Ability
{
	public class AbilityTypes
	{
		public AbilityTypes()
		{

		}

		public static AbilityType GetAbilityType(SkillParameter.Ability ability)
		{
			switch (ability)
			{
			case SkillParameter.Ability.Heal:
				return AbilityType.Heal;
			case SkillParameter.Ability.AttackUp:
			case SkillParameter.Ability.CurePowerUp:
			case SkillParameter.Ability.SpeedUp: 
			case SkillParameter.Ability.LifePointUp:
			case SkillParameter.Ability.ChainTimeUp:
			case SkillParameter.Ability.ResistUp:
			case SkillParameter.Ability.ResistExtraStatus:
			case SkillParameter.Ability.ResistStun:
			// Barrier counts as a buff. The player branch of AbilityParameters names it
			// buff_defense, while the enemy branch checks it first for e2e_block.
			case SkillParameter.Ability.Barrier:
				return AbilityType.Buff;
			case SkillParameter.Ability.AttackDown:
			case SkillParameter.Ability.CurePowerDown:
			case SkillParameter.Ability.SpeedDown:
			case SkillParameter.Ability.Poison:
			case SkillParameter.Ability.Stun:
			case SkillParameter.Ability.Sleep:
			case SkillParameter.Ability.Silence:
			case SkillParameter.Ability.Bind:
				return AbilityType.Debuff;
			case SkillParameter.Ability.DispelDebuff:
				return AbilityType.DispelDebuff;
			case SkillParameter.Ability.DispelBuff:
				return AbilityType.DispelBuff;
			case SkillParameter.Ability.Attack:
			case SkillParameter.Ability.CurePowerAttack:
			case SkillParameter.Ability.FixedAttack:
			case SkillParameter.Ability.RatioAttack:
			default:
				return AbilityType.Attack;
			}
		}
	}
}
