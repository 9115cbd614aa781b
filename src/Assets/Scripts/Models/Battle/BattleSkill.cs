/*
 * Wraps one player skill owned by a battle monster as an action object, with a recast counter that
 * ProgressRecast lowers by one and ResetRecast sets back to the skill's recast value.
 * ProgressRecast, ResetRecast and SetRecastZero report each change through onChangeRecast. The
 * target and chain are set with SetTarget and SetChain, and Action then asks the owning monster to
 * perform the skill attack with them. Registered died listeners fire once and are cleared, either
 * after the attack runs or at once if it yields nothing.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UserSkill = Selririx.Moefan.Models.Entities.UserSkill;

namespace Selririx.Moefan.Models.Battle
{
    public class BattleSkill : ActionObject
    {
        private BattleMonster target;
        private ChainSkill chain;
        /// <summary>
        /// Starts as a no-op so ActionRemove can invoke it without a null check; added listeners
        /// are combined into it.
        /// </summary>
        private System.Action<ActionObject> onDiedListener = (_) => { };
        /// <summary>
        /// Receives the skill and the new Recast from ProgressRecast, ResetRecast and
        /// SetRecastZero; SetRecast changes the value without raising it.
        /// </summary>
        public event System.Action<UserSkill, int> onChangeRecast = (b, recast) => { };

        public BattleSkill(BattleMonster battleMonster, UserSkill skill)
        {
            this.BattleMonster = battleMonster;
            this.Skill = skill;
            // A new skill starts ready, so until its first use CanUse depends only on the unlock
            // state.
            this.Recast = 0;
        }

        public BattleMonster BattleMonster { get; private set; }

        public UserSkill Skill { get; private set; }

        /// <summary>
        /// リキャスト時間
        /// </summary>
        public int Recast { get; private set; } 

        public void SetTarget(BattleMonster target) {
            this.target = target;
        }

        /// <summary>
        /// 使用可能か
        /// </summary>
        /// <returns></returns>
        public bool CanUse()
        {
            // Both conditions must hold: a locked skill stays unusable even at zero recast.
            return Skill.IsUnlocked() && Recast == 0;
        }

        public long Id() 
        {
            return this.Skill.id;
        }

        public float GetSpeed() 
        {
            return Skill.recast;
        }

        public void ProgressRecast() 
        {
            // Clamped at zero, so Recast 1 becomes 0 and further calls keep it at 0.
            Recast = Mathf.Max(Recast - 1, 0);
            this.onChangeRecast(this.Skill, Recast);
        }

        public void ResetRecast() {
            Recast = Skill.recast;
            this.onChangeRecast(this.Skill, Recast);
        }

        public void SetRecastZero() {
            Recast = 0;
            this.onChangeRecast(this.Skill, Recast);
        }

        public void SetRecast(int recast){
            this.Recast = recast;
        }

        public void SetChain(ChainSkill chain) 
        {
            this.chain = chain;
        }

        public float GetRecastRate() 
        {
            // Fraction of recast elapsed: with recast 10 and Recast 4 this is 1 - 4/10 = 0.6, and
            // 1 means ready.
            return 1 - (float)Recast / (float)Skill.recast;
        }

        public BattleMonsterAction Action()
        {
            // An empty action is returned without firing listeners, so the skill stays registered.
            if (!this.BattleMonster.CanSkillAttack(this))
            {
                return BattleMonsterAction.Create();
            }
            BattleMonsterAction battleMonsterAction = this.BattleMonster.SkillAttack(this, this.target, this.chain);
            // Removal waits until a non-empty action has run; an empty action runs nothing, so
            // removal happens immediately.
            if (battleMonsterAction.NonEmpty())
            {
                battleMonsterAction.AddOnActionAfter(_ => ActionRemove());
            } else{
                ActionRemove();
            }
            
            return battleMonsterAction;
        }
        
        public void AddOnDiedListener(System.Action<ActionObject> diedListener) {
            onDiedListener += diedListener;
        }

        public void ActionRemove()
        {
            onDiedListener.Invoke(this);
            // Swapping in a no-op makes a second call notify no one.
            onDiedListener = _ => { };
        }

        public ActionObjectType GetActionObjectType()
        {
            return ActionObjectType.PlayerSkill;
        }

        public long GetActiveGaugeImageId() 
        {
            // iconPattern must hold a numeric string, because long.Parse throws on anything else.
            return long.Parse(this.Skill.iconPattern);
        }

        public bool IsQuick() 
        {
            return true;
        }

        public void OnRestart(ActionProgressObject obj) {}

        public void OnProgress(ActionProgressObject obj, float progressRate) {}

        public void OnPenaltyChanged(bool penalized) {}
    }
}
