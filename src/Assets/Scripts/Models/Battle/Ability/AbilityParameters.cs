/*
 * Builds AbilityParameter values for battle actions: a property-by-property copy, one built from a
 * SkillParameter, and one for a normal attack. CreateFromSkillParameter derives the effect pattern
 * name in CreateSkillEffectPattern. That name is composed from the acting object, the side
 * targeted, the ability's AbilityType and an area digit. Each newly built parameter starts with a
 * new Rate as Bonus.
 */
using System;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle.Ability
{
	public class AbilityParameters
	{
		public AbilityParameters()
		{
		}

		/// <summary>
		/// Copies each property; TargetObject is shared with the source, not cloned.
		/// </summary>
		public static AbilityParameter Copy(AbilityParameter parameter)
		{
			AbilityParameter copy = new AbilityParameter();
			copy.Ability = parameter.Ability;
			copy.Element = parameter.Element;
			copy.Duration = parameter.Duration;
			copy.Power = parameter.Power;
			copy.EffectPattern = parameter.EffectPattern;
			copy.Target = parameter.Target;
			copy.TargetObject = parameter.TargetObject;
			copy.IsDefenseThrough = parameter.IsDefenseThrough;
			copy.Bonus = parameter.Bonus;
			return copy;
		}

		public static AbilityParameter CreateFromSkillParameter(BattleObject client, SkillParameter param, BattleObject targetObject)
		{
			// Uses the skill's own target from GetTarget; the four-argument overload lets a caller
			// substitute another target.
			return CreateFromSkillParameter(client, param, targetObject, param.GetTarget());
		}

		public static AbilityParameter CreateFromSkillParameter(BattleObject client, SkillParameter param, BattleObject targetObject, SkillParameter.Target target)
		{
			AbilityParameter parameter = new AbilityParameter();
			parameter.Ability = param.GetAbility();
			parameter.Element = param.GetElement();
			parameter.Duration = param.duration;
			parameter.Power = param.power;
			parameter.EffectPattern = AbilityParameters.CreateSkillEffectPattern(client, param, targetObject);
			parameter.Target = target;
			parameter.TargetObject = targetObject;
			parameter.IsDefenseThrough = param.isDefenseThrough;
			parameter.Bonus = new Rate();
			return parameter;
		}

		/// <summary>
		/// A normal attack has fixed Power 0 and Target Other, and takes its effect name from the
		/// acting object.
		/// </summary>
		public static AbilityParameter CreateForAttack(BattleObject client, Element element, BattleObject targetObject)
		{
			AbilityParameter parameter = new AbilityParameter();
			parameter.Ability = SkillParameter.Ability.Attack;
			parameter.Element = element;
			parameter.Duration = 0;
			parameter.Power = 0;
			parameter.EffectPattern = client.GetNormalAttackEffectPattern();
			parameter.Target = SkillParameter.Target.Other;
			parameter.TargetObject = targetObject;
			parameter.IsDefenseThrough = false;
			parameter.Bonus = new Rate();
			return parameter;
		}

		private static string CreateSkillEffectPattern(BattleObject client, SkillParameter param, BattleObject targetObject)
		{
			SkillParameter.Ability ability = param.GetAbility();
			AbilityType type = AbilityTypes.GetAbilityType(ability);
			// Player monsters get names built from target side and area; any other actor uses the
			// fixed names in the else branch.
			if (client is PlayerBattleMonster)
			{
				// clientSide becomes e only when the target is an enemy team or enemy monster. For
				// example, a player hitting an enemy gives e, and a player targeting its own side
				// keeps p.
				string clientSide = "p";
				if (targetObject is EnemyMonsterTeam || targetObject is EnemyBattleMonster)
				{
					clientSide = "e";
				}

				// Area is 2 when effectPattern is L, or when it is null and the target is the
				// whole enemy team. S or any other value leaves area at 1.
				string area = "1";
				if (param.effectPattern == null)
				{
					if (targetObject is EnemyMonsterTeam)
					{
						area = "2";
					}
				}
				else
				{
					if (param.effectPattern == "S")
					{
						area = "1";
					}
					else if (param.effectPattern == "L")
					{
						area = "2";
					}
				}

				switch (type)
				{
				case AbilityType.Attack:
				{
					string element = param.GetElement().ToString().ToLower();
					string skillIconName = string.Format("skill_{0}{1}", element, area);
					// A non-enemy target gives attack_effect_enemy. Otherwise the lowercased
					// element name and area form, e.g., p2e_skill_<element>2 for area 2.
					if (clientSide == "p")
					{
						return string.Format("attack_effect_enemy");
					}
					else
					{
						return string.Format("p2{0}_{1}", clientSide, skillIconName);
					}
				}
				// AttackUp and SpeedUp use buff_attack and every other buff uses buff_defense. The
				// prefix p2p or e2e follows the target side.
				case AbilityType.Buff:
				{
					bool isAttack = ability == SkillParameter.Ability.AttackUp
						|| ability == SkillParameter.Ability.SpeedUp;
					string action = isAttack ? "buff_attack" : "buff_defense";
					if (clientSide == "p")
					{
						return string.Format("p2p_{0}", action);
					}
					else
					{
						return string.Format("e2e_{0}", action);
					}
				}
				case AbilityType.Heal:
				{
					return "p2p_heal";
				}
				case AbilityType.DispelBuff:
				{
					// Only the dispel-buff name carries the area digit, e.g. p2e_dispel_buff2.
					return "p2e_dispel_buff" + area;
				}
				case AbilityType.DispelDebuff:
				{
					return "p2p_dispel_debuff";
				}
				case AbilityType.Debuff:
				{
					// Poison appends the area digit, and Silence and Stun use fixed names. Every
					// other debuff, such as Sleep or Bind, falls to the attack/defense split
					// below.
					if (ability == SkillParameter.Ability.Poison)
					{
						return "p2e_poison" + area;
					}
					else if (ability == SkillParameter.Ability.Silence)
					{
						return "p2e_silent";
					}
					else if (ability == SkillParameter.Ability.Stun)
					{
						return "p2e_stun";
					}
					else
					{
						bool isAttack = ability == SkillParameter.Ability.AttackDown
							|| ability == SkillParameter.Ability.SpeedDown;
						string action = isAttack ? "debuff_attack" : "debuff_defense";
						if (clientSide == "p")
						{
							return string.Format("e2p_{0}", action);
						}
						else
						{
							return string.Format("p2e_{0}", action);
						}
					}
				}
				default:
				{
					// An AbilityType with no case here yields a null effect name.
					return null;
				}
				}
			}
			else
			{
				switch (type)
				{
				case AbilityType.Attack:
				{
					return "e2p_skill1";
				}
				case AbilityType.Heal:
				{
					// Same area rule as the player branch, giving e2e_heal1 or e2e_heal2.
					string area = "1";
					if (param.effectPattern == null)
					{
						if (targetObject is EnemyMonsterTeam)
						{
							area = "2";
						}
					}
					else
					{
						if (param.effectPattern == "S")
						{
							area = "1";
						}
						else if (param.effectPattern == "L")
						{
							area = "2";
						}
					}
					return "e2e_heal" + area;
				}
				// Enemy dispels reuse the debuff-attack and buff-attack animation names.
				case AbilityType.DispelBuff:
				{
					return "e2p_debuff_attack";
				}
				case AbilityType.DispelDebuff:
				{
					return "e2e_buff_attack";
				}
				case AbilityType.Buff:
				{
					// Barrier is checked first, so it gets e2e_block instead of buff_defense.
					if (ability == SkillParameter.Ability.Barrier)
					{
						return "e2e_block";
					}
					else
					{
						bool isAttack = ability == SkillParameter.Ability.AttackUp
							|| ability == SkillParameter.Ability.SpeedUp;
						string action = isAttack ? "buff_attack" : "buff_defense";
						return string.Format("e2e_{0}", action);
					}
				}
				case AbilityType.Debuff:
				{
					if (ability == SkillParameter.Ability.Poison)
					{
						return "e2p_poison";
					}
					else
					{
						bool isAttack = ability == SkillParameter.Ability.AttackDown
							|| ability == SkillParameter.Ability.SpeedDown;
						string action = isAttack ? "debuff_attack" : "debuff_defense";
						return string.Format("e2p_{0}", action);
					}
				}
				default:
				{
					return null;
				}
				}
			}
		}
	}
}
