/*
 * Heals the target by the executor's cure power, scaled by the ability's Power rate and the
 * executor's status corrections, plus a random swing of up to a sixteenth of cure power either
 * way.
 */
using UnityEngine;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Enums;
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle.Ability
{
	public class HealAbilityCommand : AbilityCommand {
		
		private const long fluctuationRate = 16L;
		
		public HealAbilityCommand()
		{
		}
		
		public ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter)
		{
			var executor = action.Client;
			var element = parameter.Element;
			var param = executor.GetParameter();
			var correction = executor.ApplyExtraStatus();
		
			// For example, cure power 160 gives a fluctuation of 10, so a random value in -10..10
			// is rounded and added; below 16, integer division makes it 0.
			var fluctuation = param.CurePower / fluctuationRate;
			var randomFluctuationPoint = UnityEngine.Mathf.RoundToInt(UnityEngine.Random.Range((float)-fluctuation, (float)fluctuation));
			
			//GemBonus扱い
			correction.curePower += parameter.Bonus;
			// The bonus joins the cure-power correction before that correction is applied to the
			// Power-scaled cure power, and the fluctuation is added afterwards, so it is not
			// scaled.
			var power = correction.curePower.convert(new Rate(parameter.Power).convert(param.CurePower)) + randomFluctuationPoint;

			var result = parameter.TargetObject.ReceiveRecover(executor, new RecoverPower(power));
			return ActionDetail.CreateForRecover(result, parameter);
		}

		public AbilityType GetAbilityType()
		{
			return AbilityType.Heal;
		}
	}
}
