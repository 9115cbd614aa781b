/*
 * Runs damage-dealing abilities. The shared Execute reads the acting monster's parameters and
 * status corrections, and adds the ability's Bonus to the attack correction. A subclass turns
 * these into a base attack value; Execute then adds a random spread and sends the total to the
 * target's ReceiveAttack. The subclasses differ only in scaling AttackPoint or CurePower by the
 * ability's Power.
 */
using System;
using UnityEngine;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Utils.Extensions;


namespace Selririx.Moefan.Models.Battle.Ability
{
	public abstract class AttackAbilityCommandBase : AbilityCommand
	{
		protected AttackAbilityCommandBase()
		{

		}

		public ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter)
		{
			BattleMonster client = action.Client;
			Element element = parameter.Element;

			BattleMonsterParameter clientBattleParameter = client.GetParameter();
			MonsterParameterCorrection correction = client.ApplyExtraStatus();

			// 自モンスターの攻撃補正
			long rangeW = clientBattleParameter.AttackPoint/16;
			int offset = UnityEngine.Mathf.RoundToInt(UnityEngine.Random.Range(-rangeW, rangeW));
			// Bonus is added before GetAttack, so the subclass sees the boosted attack correction.
			correction.attackPower += parameter.Bonus;
			long attack = GetAttack(parameter, clientBattleParameter, correction) + offset;
			string text = "[Base({0})/Power({1})/Calc({2})/Buff({3})/Bonus({4})]".Formats(
				clientBattleParameter.AttackPoint, parameter.Power, attack, 
				correction.attackPower.Value, parameter.Bonus);
			Debug.Log(text);

			AttackResult result = parameter.TargetObject.ReceiveAttack(client, 
				new AttackInfo(attack, element, parameter.IsDefenseThrough));
			return ActionDetail.CreateForAttack(result, parameter);
		}
	
		public AbilityType GetAbilityType()
		{
			return AbilityType.Attack;
		}

		protected abstract long GetAttack(AbilityParameter abilityParameter, 
			                              BattleMonsterParameter clientBattleParameter,
		                                  MonsterParameterCorrection correction);
	}

	public class AttackAbilityCommand : AttackAbilityCommandBase
	{
		public AttackAbilityCommand()
		{
		}

		protected override long GetAttack(AbilityParameter abilityParameter, BattleMonsterParameter clientBattleParameter, MonsterParameterCorrection correction)
		{
			// Power scales AttackPoint through a Rate, then the status correction scales that
			// result.
			return correction.attackPower.convert(new Utils.Rate(abilityParameter.Power).convert(clientBattleParameter.AttackPoint));
		}
	}

	public class CurePowerAttackAbilityCommand : AttackAbilityCommandBase
	{
		public CurePowerAttackAbilityCommand()
		{
		}

		protected override long GetAttack(AbilityParameter abilityParameter, BattleMonsterParameter clientBattleParameter, MonsterParameterCorrection correction)
		{
			// Same two-step scaling, but from CurePower and the cure-power correction.
			return correction.curePower.convert(new Utils.Rate(abilityParameter.Power).convert(clientBattleParameter.CurePower));
		}
	}
}
