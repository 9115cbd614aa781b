/*
 * Describes one monster's pending action: the actor, an optional target, optional battle and chain
 * skills, both teams, stat corrections and callbacks to run after it resolves. Every optional part
 * is an Option that starts as None, so an action from Create that never gets Init is empty.
 * BattleMonster hands out such empty actions when it cannot act. Init, the setters and
 * AddOnActionAfter fill the action before it resolves, and OnActionAfter then runs the collected
 * callbacks with the ActionResult.
 */
using UnityEngine;
using System;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Enums.DB;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Battle
{
	public class BattleMonsterAction
	{
		/// <summary>
		/// Unset until Init, and its presence alone decides NonEmpty.
		/// </summary>
		Option<BattleMonster> client;
		Option<BattleObject> target;
		Option<BattleSkill> battleSkill;
		Option<ChainSkill> chainSkill;
		Option<BattleObject> selfTeam;
		Option<BattleObject> otherTeam;
		
		private MonsterParameterCorrection executorMonsterParameterCorrection;
		
		private bool isWarning;

		/// <summary>
		/// Starts as a no-op so OnActionAfter can invoke it without a null check, even when no
		/// callback was added.
		/// </summary>
		private Action<ActionResult> onActionAfter = (_)=>{};
		
		public BattleMonsterAction()
		{
			this.client = new None<BattleMonster>();
			this.target = new None<BattleObject>();
			this.battleSkill = new None<BattleSkill>();
			this.chainSkill = new None<ChainSkill>();
			this.executorMonsterParameterCorrection = new MonsterParameterCorrection();
			this.selfTeam = new None<BattleObject>();
			this.otherTeam = new None<BattleObject>();
		}

		/// <summary>
		/// These getters read straight through Option.Get, so callers can check NonEmpty,
		/// IsUseSkill or UseChainSkill before reading.
		/// </summary>
		public BattleMonster Client
		{
			get { return this.client.Get(); }
		}

		public BattleObject Target
		{
			get { return this.target.Get(); }
		}

		public BattleSkill BattleSkill
		{
			get { return this.battleSkill.Get(); }
		}
		
		public ChainSkill ChainSkill
		{
			get { return this.chainSkill.Get(); }
		}

		public BattleObject SelfTeam
		{
			get { return this.selfTeam.Get(); }
		}

		public BattleObject OtherTeam
		{
			get { return this.otherTeam.Get(); }
		}
		
		public bool IsWarning
		{
			get { return isWarning; }
		}
		
		public bool IsEmpty()
		{
			return !NonEmpty();
		}
		
		public bool NonEmpty()
		{
			return this.client.IsDefined();
		}
		
		/// <summary>
		/// Calling Init again replaces the client, but a null target leaves any earlier target in
		/// place rather than clearing it.
		/// </summary>
		public void Init(BattleMonster executor, BattleObject target = null)
		{
			this.client = new Some<BattleMonster>(executor);
			
			if (target != null)
			{
				this.target = new Some<BattleObject>(target);
			}
		}
		
		public void SetBattleSkill(BattleSkill battleSkill)
		{
			if (battleSkill != null)
			{
				this.battleSkill = new Some<BattleSkill>(battleSkill);
			}
		}
		
		public void SetChainSkill(ChainSkill chainSkill)
		{
			if (chainSkill != null)
			{
				this.chainSkill = new Some<ChainSkill>(chainSkill);
			}
		}
		
		/// <summary>
		/// Corrections accumulate through the + operator rather than replacing one another.
		/// </summary>
		public void AddExecutorMonsterParameterCorrection(MonsterParameterCorrection executorMonsterParameterCorrection)
		{
			this.executorMonsterParameterCorrection += executorMonsterParameterCorrection;
		}
		
		public bool IsUseSkill()
		{
			return this.battleSkill.IsDefined();
		}
		
		public bool UseChainSkill()
		{
			return this.chainSkill.IsDefined();
		}
		
		/// <summary>
		/// Gives false both when there is no client and when the client is dead.
		/// </summary>
		public bool IsClientAlive()
		{
			var wb = this.client.Map(l => l.IsAlive().Wrap());
			return wb.GetOrElse(false);
		}

		/// <summary>
		/// Follows the same rule for the target: an unset target and a dead target both give false.
		/// </summary>
		public bool ExistsTarget()
		{
			return this.target.Map(l => l.IsAlive().Wrap()).GetOrElse(false);
		}
		
		/// <summary>
		/// Callbacks are chained, so each one added runs in order of addition when OnActionAfter
		/// fires.
		/// </summary>
		public void AddOnActionAfter(Action<ActionResult> onActionAfter)
		{
			this.onActionAfter += onActionAfter;
		}

		public void SetSelfTeam(BattleObject selfTeam)
		{
			// There is no null check here, unlike in Init and the skill setters.
			this.selfTeam = new Some<BattleObject>(selfTeam);
		}

		public void SetOtherTeam(BattleObject otherTeam)
		{
			this.otherTeam = new Some<BattleObject>(otherTeam);
		}
		
		public static BattleMonsterAction Create()
		{
			return new BattleMonsterAction();
		}
		
		public void OnActionAfter(ActionResult result)
		{
			this.onActionAfter(result);
		}
		
		public void SetWarning(bool isWarning)
		{
			this.isWarning = isWarning;
		}
	}
}
