/*
 * Removes a fixed set of extra statuses from an ability's target, using one list of status types
 * for buff dispels and another for every other ability type. Both lists are built once in the
 * static constructor. Execute walks the chosen list, asks the target to dispel each type and wraps
 * whatever was removed in an ExtraStatusChangeResult. CanDispel lets other code check whether a
 * status type belongs to a list without running a dispel.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle.Ability
{
	public class DispelExtraStatusCommand : AbilityCommand
	{
		/// <summary>
		/// Buff selects the buff list, and any other value selects the debuff list, not only a
		/// debuff type.
		/// </summary>
		AbilityType abilityType;
		
		public DispelExtraStatusCommand(AbilityType abilityType)
		{
			this.abilityType = abilityType;
		}

		static List<System.Type> buffTarget;
		static List<System.Type> debuffTarget;

		/// <summary>
		/// Runs before any instance or static member is used, so Execute and CanDispel always find
		/// both lists filled.
		/// </summary>
		static DispelExtraStatusCommand()
		{
			var buffTargetTmp = new List<System.Type>();
			buffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.AttackUpStatus));
			buffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.CurePowerUpStatus));
			buffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.ActiveSpeedUpStatus));
			buffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.ResistUpStatus));
			buffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.ResistDebuffStatus));
			buffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.ResistStunStatus));	

			buffTarget = buffTargetTmp;
			
			var debuffTargetTmp = new List<System.Type>();
			debuffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.AttackDownStatus));
			debuffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.ActiveSpeedDownStatus));
			debuffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.CurePowerDownStatus));	
			debuffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.BindStatus));
			debuffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.PoisonStatus));
			debuffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.SleepStatus));
			debuffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.StunStatus));	
			debuffTargetTmp.Add(typeof(Selririx.Moefan.Models.Battle.Status.SilenceStatus));	
			debuffTarget = debuffTargetTmp;
		}

		public ActionDetail Execute(BattleMonsterAction action, AbilityParameter parameter)
		{			
			List<System.Type> targetTypes;
			if(this.abilityType == AbilityType.Buff)
			{
				targetTypes = buffTarget;
			}
			else
			{
				targetTypes = debuffTarget;
			}
	
			var target = parameter.TargetObject;
			var statusOfDispeled = new List<ExistentExtraStatus>();
			foreach(var t in targetTypes)
			{
				// Types are dispelled in list order, so the removed statuses are grouped by type
				// in that order.
				statusOfDispeled.AddRange(parameter.TargetObject.DispelByType(t).ToArray());
			}
			var detail = new ActionDetail();
			// The result names the target even when nothing was removed, and the cast throws if
			// the target is not an ExtraStatusAcceptable.
			detail.StatusChangeResult = new ExtraStatusChangeResult(new List<ExtraStatusAcceptable>() { (ExtraStatusAcceptable)target });
			// RecoverExtraStatus stays null when nothing was dispelled, so readers see null rather
			// than an empty list.
			if(statusOfDispeled.Count > 0)
			{
				detail.StatusChangeResult.RecoverExtraStatus = statusOfDispeled;
			}

			return detail;
		}

		/// <summary>
		/// Matches exact types only, so a subclass of a listed status type gives false.
		/// </summary>
		public static bool CanDispel(AbilityType abilityType, System.Type extraStatusType)
		{
			if(abilityType == AbilityType.Buff)
			{
				return buffTarget.Exists(l => l == extraStatusType);
			}
			else
			{
				return debuffTarget.Exists(l => l == extraStatusType);
			}	
		}
	}
}
