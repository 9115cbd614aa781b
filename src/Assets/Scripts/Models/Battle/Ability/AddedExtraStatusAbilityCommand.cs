/*
 * Applies a buff or debuff status to a target. The ability fixed at construction selects an
 * ExtraStatus whose strength comes from the parameter. Execute wraps that status with a duration
 * in an ExistentExtraStatus, hands it to the target's Accept, and reports the result as an
 * ActionDetail. Duration normally comes from the parameter and barriers use Power instead.
 * SetOverrideDuration, if called before Execute, replaces both.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Battle.Status;


namespace Selririx.Moefan.Models.Battle.Ability
{
	public class AddedExtraStatusAbiliityCommand : AbilityCommand
	{
		private SkillParameter.Ability ability;
		private Option<int> overrideDuration;

		public AddedExtraStatusAbiliityCommand(SkillParameter.Ability ability)
		{
			this.ability = ability;
			this.overrideDuration = new None<int>();
		}

		public ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter)
		{
			ExtraStatus extraStatus = GetExtraStatus(parameter);
			int duration = parameter.Duration;
			if (extraStatus is BarrierStatus)
			{
				// A barrier's duration is its Power; e.g. Power 3 with Duration 0 yields 3.
				duration = parameter.Power;
			}
			if (overrideDuration.IsDefined())
			{
				// The override beats both the barrier rule and parameter.Duration, and stays set
				// for every later Execute on this instance.
				duration = overrideDuration.Get();
			}
			
			// GetExtraStatus runs again here, so the status passed on is a new object, not the one
			// tested for BarrierStatus above.
			ExistentExtraStatus mapping = ExistentExtraStatus.Create(parameter, GetExtraStatus(parameter), duration);
			System.Collections.Generic.List<ExtraStatusAcceptable> acceptableList = parameter.TargetObject.Accept(mapping);
			ExtraStatusChangeResult result = new ExtraStatusChangeResult(acceptableList);
			result.ExtraStatus = mapping;
			return ActionDetail.CreateForExtraStatusChange(result, parameter);
		}

		public void SetOverrideDuration(int duration)
		{
			this.overrideDuration = new Some<int>(duration);
		}

		public AbilityType GetAbilityType()
		{
			return AbilityTypes.GetAbilityType(this.ability);
		}

		public ExtraStatus GetExtraStatus(AbilityParameter parameter)
		{
			ExtraStatus mapping = null;
			// Abilities without a case, such as attacks, heals, dispels and ChainTimeUp, return
			// null.
			switch (this.ability)
			{
			case SkillParameter.Ability.AttackUp:
				mapping = new AttackUpStatus(parameter.Power, false);
				break;
			case SkillParameter.Ability.AttackDown:
				mapping = new AttackDownStatus(parameter.Power, false);
				break;
			case SkillParameter.Ability.SpeedUp:
				mapping = new ActiveSpeedUpStatus(parameter.Power, false); 
				break;
			case SkillParameter.Ability.SpeedDown:
				mapping = new ActiveSpeedDownStatus(parameter.Power, false);
				break;
			case SkillParameter.Ability.CurePowerUp:
				mapping = new CurePowerUpStatus(parameter.Power, false);
				break;
			case SkillParameter.Ability.CurePowerDown:
				mapping = new CurePowerDownStatus(parameter.Power, false);
				break;
			case SkillParameter.Ability.LifePointUp:
				mapping = new LifePointUpStatus(parameter.Power, false);
				break;
			case SkillParameter.Ability.ResistUp:
				// ResistUp is the only status that also takes the element.
				mapping = new ResistUpStatus(parameter.Element, parameter.Power, false);
				break;
			case SkillParameter.Ability.ResistExtraStatus:
				mapping = new ResistDebuffStatus(false);
				break;
			case SkillParameter.Ability.ResistStun:
				mapping = new ResistStunStatus(false);
				break;
			case SkillParameter.Ability.Stun:
				mapping = new StunStatus(false);
				break;
			case SkillParameter.Ability.Sleep:
				mapping = new SleepStatus(false);
				break;
			case SkillParameter.Ability.Silence:
				mapping = new SilenceStatus(false);
				break;
			case SkillParameter.Ability.Bind:
				mapping = new BindStatus(false);
				break;
			case SkillParameter.Ability.Barrier:
				mapping = new BarrierStatus(false);
				break;
			case SkillParameter.Ability.Poison:
				// Poison receives the whole parameter rather than only Power.
				mapping = new PoisonStatus(parameter, false);
				break;
			}
			return mapping;
		}
	}
}
