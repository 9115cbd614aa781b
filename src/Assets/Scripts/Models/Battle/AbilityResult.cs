/*
 * Holds the outcomes of abilities for later reading. DamageDetail records one hit, AttackResult
 * collects hits, and ExtraStatusChangeResult and RecoverResult record status and healing outcomes.
 * ActionDetail carries whichever of these an ability produced along with its parameters, and
 * ActionResult gathers every detail of one monster's action. Ability commands build ActionDetails
 * through the CreateFor factories or by setting the slots directly, and ActionResult.Create ties
 * them to the acting monster and its BattleMonsterAction.
 */
using UnityEngine;
using System.Collections.Generic;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Enums;
using Selririx.Moefan.Models.Battle.Ability;

namespace Selririx.Moefan.Models.Battle
{
	public class DamageDetail
	{
		public DamageDetail ()
		{
			
		}

		/// <summary>
		/// All setters are private, so this is the way to fill a detail; the bare constructor
		/// leaves every value at zero, false or null.
		/// </summary>
		public static DamageDetail Create(BattleObject Target, 
			                                   long BaseDamage,
			                                   long FinalDamage,
			                                   long LifeDamage,
			                                   bool IsEnhanceElement,
			                                   bool IsWeakElement,
			                                   bool IsCritical)
		{
			var self = new DamageDetail ();
			self.Target = Target;
			self.BaseDamage = BaseDamage;
			self.FinalDamage = FinalDamage;
			self.LifeDamage = LifeDamage;
			self.IsEnhanceElement = IsEnhanceElement;
			self.IsWeakElement = IsWeakElement;
			self.IsCritical = IsCritical;
			return self;
		}

		public BattleObject Target { get; private set; }

		/// <summary>
		/// ベースとなるダメージ
		/// </summary>
		public long BaseDamage { get; private set; }
		public long FinalDamage { get; private set; }

		public long LifeDamage { get; private set; }
		public bool IsEnhanceElement { get; private set; }

		public bool IsWeakElement { get; private set; }
		public bool IsCritical { get; private set; }
		
	}

	public class AttackResult
	{	
		/// <summary>
		/// Starts with an empty list so Add works right away.
		/// </summary>
		public AttackResult()
			: this(new List<DamageDetail>())
		{
		}

		/// <summary>
		/// Keeps the given list itself, so later Adds also change the caller's list, and a null
		/// list makes Add throw.
		/// </summary>
		public AttackResult(List<DamageDetail> DamageDetails)
		{
			this.DamageDetails = DamageDetails;
		}

		public List<DamageDetail> DamageDetails { get; private set; }

		public void Add(DamageDetail damageDetail)
		{
			DamageDetails.Add(damageDetail);
		}

		/// <summary>
		/// Appends the other result's details in their order and leaves the other result unchanged.
		/// </summary>
		public void Add(AttackResult attackResult)
		{
			foreach(var damageDetail in attackResult.DamageDetails)
			{
				Add(damageDetail);
			}
		}
	}
	

	public class ExtraStatusChangeResult
	{
		public ExtraStatusChangeResult(List<ExtraStatusAcceptable> targets)
		{
			this.Targets = targets;
		}

		public List<ExtraStatusAcceptable> Targets { get; private set; }

		public ExistentExtraStatus ExtraStatus { get; set; }

		/// <summary>
		/// Null when a dispel removed nothing, as the dispel command leaves it.
		/// </summary>
		public List<ExistentExtraStatus> RecoverExtraStatus { get; set; }
			                              
	}

	public class RecoverResult
	{	
		public RecoverResult(int recover, List<BattleMonster> targets)
		{
			this.Recover = recover;
			this.Targets = targets;	
		}

		public int Recover { get; private set; }

		public List<BattleMonster> Targets { get; private set; }
	}

	public class ActionDetail
	{
		public ActionDetail()
		{
		
		}

		public AbilityParameter AbilityParameter { get; set; } 

		public RecoverResult RecoverResult { get; set; }

		public AttackResult AttackResult { get; set; }
		
		public ExtraStatusChangeResult StatusChangeResult { get; set; }

		/// <summary>
		/// Each Has check only tests for null, so one ActionDetail can report several kinds at once
		/// when more than one slot is set.
		/// </summary>
		public bool HasDamage()
		{
			return this.AttackResult != null;
		}
		
		public bool HasRecover()
		{
			return this.RecoverResult != null;
		}

		public bool HasStatusChange()
		{
			return this.StatusChangeResult != null;
		}

		public static ActionDetail CreateForAttack(AttackResult attackResult, AbilityParameter abilityParameter)
		{
			var self = new ActionDetail ();
			self.AttackResult = attackResult;
			self.AbilityParameter = abilityParameter;
			return self;
		}

		public static ActionDetail CreateForRecover(RecoverResult recoverResult, AbilityParameter abilityParameter)
		{
			var self = new ActionDetail();
			self.RecoverResult = recoverResult;
			self.AbilityParameter = abilityParameter;
			return self;
		}

		public static ActionDetail CreateForExtraStatusChange(ExtraStatusChangeResult r, AbilityParameter abilityParameter)
		{
			var self = new ActionDetail ();
			self.StatusChangeResult = r;
			self.AbilityParameter = abilityParameter;
			return self;
		}
	}
	
	public class ActionResult
	{
		public ActionResult()
		{
			this.ActionDetails = new List<ActionDetail>();
		}
		
		public BattleMonster ActionOwner { get; private set; }
		
		public BattleMonsterAction Action { get; private set; }
		
		public List<ActionDetail> ActionDetails { get; private set; }

		public UserSkill Skill { get; set; }

		public void AddActionDetail(ActionDetail detail)
		{
			this.ActionDetails.Add(detail);
		}
		
		public void AddActionDetails(List<ActionDetail> details)
		{
			this.ActionDetails.AddRange(details);
		}
		
		/// <summary>
		/// Empty when there is no owner or the action has no client; when the owner is null, Action
		/// is not read at all.
		/// </summary>
		public bool IsEmpty()
		{
			return ((ActionOwner == null) || Action.IsEmpty());
		}
		
		public static ActionResult Create(BattleMonster actionOwner, BattleMonsterAction action)
		{
			var self = new ActionResult();
			self.ActionOwner = actionOwner;
			self.Action = action;
			// Replaces the list the constructor already made; both start empty.
			self.ActionDetails = new List<ActionDetail>();
			
			// スキル利用時のみ　スキル情報を格納
			if (action.IsUseSkill())
			{
				// Skill stays null unless the action carries a battle skill.
				self.Skill = action.BattleSkill.Skill;
			}

			return self;
		}
		
		/// <summary>
		/// Identical to Create; whether the result counts as empty depends only on the arguments,
		/// as IsEmpty checks.
		/// </summary>
		public static ActionResult CreateEmpty(BattleMonster actionOwner, BattleMonsterAction action)
		{
			return Create(actionOwner, action);
		}
	}
}
