/*
 * Base for a battle combatant, player or enemy, built from a WrappedUserMonster. It wraps each of
 * the monster's skills in a BattleSkill, tracks current life and produces BattleMonsterAction
 * objects for plain attacks or skills. Action and SkillAttack return an empty action when the
 * monster cannot act; otherwise they attach an after-action callback and notify
 * onActionBeforeListener before returning the action. Life changes go through AddLifePoint or
 * SetLifePoint, which notify life listeners and raise the died listeners when life is 0.
 * Subclasses supply IsPlayer and IsEnemy and may override speed, quickness, skill validation and
 * the after-action hooks.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Enums.DB;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle
{
	public abstract class BattleMonster : BattleObject, ActionObject
	{
		public BattleMonster(WrappedUserMonster param)
		{
			this.Param = param;
			this.Skills = new List<BattleSkill>();
			this.Param.Skills.ForEach(s => 
				{
					this.Skills.Add(new BattleSkill(this, s));
				});
			// Starts at full life taken from the parameters.
			this.CurrentLifePoint = this.Param.LifePoint;
		}

		/// <summary>
		/// Events start with empty handlers so they can be raised without null checks;
		/// onTargetSelect has no handler and is checked before use.
		/// </summary>
		public event Action<long> onChangeLifePointListener = (_) => {};

		public event Action<BattleMonsterAction> onActionBeforeListener = (_) => {};

		/// <summary>
		/// Private, so outside code can subscribe only through AddOnDiedListener.
		/// </summary>
		private event Action<ActionObject> onDiedListener = (_) => {};

		public event Action<ActionProgressObject, float> onProgressListener = (obj, rate) => {};

		public event Action<bool> onPenaltyChangedListener = (_) => {};

		public event Func<BattleMonster, BattleMonster> onTargetSelect;

		public abstract bool IsPlayer();

		public abstract bool IsEnemy();

		public WrappedUserMonster Param { get; private set; }
		
		public List<BattleSkill> Skills { get; private set; }
		
		public long CurrentLifePoint { get; protected set; }
		
		public long MaxLifePoint
		{
			get { return this.Param.LifePoint; }
		}
		
		public virtual string GetName()
		{
			return Param.Monster.name;
		}
		
		public long Id()
		{
			return Param.UserMonster.id;
		}
		
		/// <summary>
		/// Takes the base speed as an int and runs it through the speed correction from the current
		/// extra statuses.
		/// </summary>
		public virtual float GetSpeed()
		{
			MonsterParameterCorrection correction = ApplyExtraStatus();
			return correction.speed.convert((int)Param.Speed);
		}
		
		
		/// <summary>
		/// A dead monster gets an action with no client, which reports itself as empty; a living
		/// one always makes a plain attack here.
		/// </summary>
		public virtual BattleMonsterAction Action()
		{
			if (!IsAlive())
			{
				// null object pattern
				return BattleMonsterAction.Create();
			}

			return Attack();
		}
		
		public ActionObjectType GetActionObjectType()
		{
			if (this.IsPlayer())
			{
				return ActionObjectType.Player;
			}
			else
			{
				return ActionObjectType.Enemy;
			}
		}

		public virtual bool IsQuick()
		{
			return false;
		}
		
		public override bool IsAlive()
		{
			return (this.CurrentLifePoint > 0); 
		}

		/// <summary>
		/// Builds a new snapshot on each call: LifePoint is current life, MaxLifePoint is base
		/// life, and defense comes from the monster definition rather than the wrapped values.
		/// </summary>
		public override BattleMonsterParameter GetParameter()
		{
			var param = new BattleMonsterParameter ();
			param.ActiveSpeed = this.Param.Speed;
			param.AttackPoint = this.Param.AttackPower;
			param.DefensePoint = this.Param.Monster.defensePower;
			param.CurePower = this.Param.CurePower;
			param.LifePoint = this.CurrentLifePoint;
			param.MaxLifePoint = this.Param.LifePoint;
			param.Element = this.Param.Element;
			return param;
		}
		
		/// <summary>
		/// The recast is reset and listeners are notified only after validation passes, so a
		/// refused skill keeps its recast; a null target or chain leaves that part unset.
		/// </summary>
		public BattleMonsterAction SkillAttack(BattleSkill skill, BattleObject defaultTarget = null, ChainSkill chain = null)
		{
			//  スキルが使用できる状態かも含めてValidationする
			if (!CanSkillAttack(skill))
			{
				return BattleMonsterAction.Create();
			}
			var battleAction = BattleMonsterAction.Create();
			battleAction.Init(this, defaultTarget);
			battleAction.SetBattleSkill(skill);
			battleAction.SetChainSkill(chain);
			battleAction.AddOnActionAfter(OnSkillAfter);
			skill.ResetRecast();
			this.onActionBeforeListener(battleAction);
			return battleAction;
		}
		
		public BattleMonsterAction Attack()
		{
			var battleAction = BattleMonsterAction.Create();
			// Without a target selector, the action is created with no target.
			var target = (onTargetSelect != null) ? onTargetSelect(this) : null; 
			battleAction.Init(this, target);
			battleAction.AddOnActionAfter(OnAttackAfter);
			this.onActionBeforeListener(battleAction);
			return battleAction;
		}
		
		public void AddOnDiedListener(Action<ActionObject> diedListener)
		{
			onDiedListener += diedListener;
		}
		
		public void OnPenaltyChanged(bool penalized)
		{
			onPenaltyChangedListener(penalized);
		}
		
		/// <summary>
		/// After a plain attack, every skill's recast advances and extra statuses progress; the
		/// skill hook does neither unless overridden.
		/// </summary>
		protected virtual void OnAttackAfter(ActionResult actionResult)
		{
			Skills.ForEach(s => s.ProgressRecast());
			this.ProgressExtraStatus();
		}

		protected virtual void OnSkillAfter(ActionResult actionResult)
		{
		}
		
		public void AddLifePoint(long lifePoint)
		{
			// Clamps life to 0..MaxLifePoint: 30 life plus -50 gives 0 and raises the died
			// listeners, while 90 of 100 plus 40 gives 100. Died listeners are raised on every
			// call that leaves life at 0, including further damage to a monster already at 0.
			this.CurrentLifePoint = (long)Mathf.Max(this.CurrentLifePoint + lifePoint, 0);
			this.CurrentLifePoint = (long)Mathf.Min(this.CurrentLifePoint, this.MaxLifePoint); 
			this.onChangeLifePointListener(this.CurrentLifePoint);
			if (this.CurrentLifePoint == 0)
			{
				this.onDiedListener(this);
			}
		}

		public void SetLifePoint(long lifePoint)
		{
			// Unlike AddLifePoint, no clamping is applied, and the died listeners are raised only
			// when the value is exactly 0.
			this.CurrentLifePoint = lifePoint;
			this.onChangeLifePointListener(this.CurrentLifePoint);
			if (this.CurrentLifePoint == 0)
			{
				this.onDiedListener(this);
			}
		}
		
		public override void ReceiveDamage(BattleObject attacker, int damage)
		{
			this.AddLifePoint(-damage);
		}
		
		public bool CanSkillAttack(BattleSkill skill)
		{
			// When a subclass turns validation off, only being alive matters; otherwise a skill
			// this monster does not own throws, and the skill must also be usable.
			if (!UseSkillValidate())
			{
				return IsAlive();
			}
			
			if (!Skills.Exists(s=>s == skill))
			{
				throw new System.InvalidProgramException("skill is not member. " + skill);
			}

			return (IsAlive() && skill.CanUse());
		}
		
		public virtual bool UseSkillValidate()
		{
			return true;
		}
		
		public virtual void OnRestart(ActionProgressObject obj)
		{ 
			//nop
		}

		public virtual void OnProgress(ActionProgressObject obj, float progressRate)
		{
			// The event starts with an empty handler, so this check only matters if every handler
			// has been removed.
			if (onProgressListener != null)
			{
				onProgressListener(obj, progressRate);
			}
		}
	}
}
