/*
 * Deals a fixed amount of damage by passing the ability's Power and defense-through flag to the
 * target's ReceiveFixedAttack, then packages the outcome as an attack ActionDetail.
 */
using UnityEngine;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Enums;
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle.Ability
{
	public class FixedAttackAbilityCommand : AbilityCommand {

		public FixedAttackAbilityCommand()
		{
		}

		/// <summary>
		/// Unlike the ratio command, Power reaches the target as-is rather than wrapped in a Rate.
		/// </summary>
		public ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter)
		{
			var executor = action.Client;
			var power = parameter.Power;
			var result = parameter.TargetObject.ReceiveFixedAttack(executor, power, parameter.IsDefenseThrough);
			return ActionDetail.CreateForAttack(result, parameter);
		}

		public AbilityType GetAbilityType()
		{
			return AbilityType.Attack;
		}
	}
}
