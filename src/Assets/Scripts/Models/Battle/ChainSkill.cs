/*
 * Models the time window of a skill chain as an action object. AddChain raises a chain counter,
 * and GetChainBonus uses that counter to pick a stat bonus from a fixed per-ability table. The
 * action system reports elapsed progress through OnProgress. Speed is derived from battle speed
 * settings read once in the constructor and from the chain time rate passed in. When its action
 * runs, Reset sets the counter and progress back to zero and notifies died listeners.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Battle.Ability;
using UnityEngine;
using UniRx;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Models.Battle
{
    public class ChainSkill : ActionObject
    {
        /// <summary>
        /// 0 means no chain is active; IsChainStarted and GetChainBonus both test for it.
        /// </summary>
        private int chain = 0;
        private float progressRate = 0f;
        /// <summary>
        /// Six entries per ability are indexed by chain count minus one; chains longer than the
        /// list reuse the last entry.
        /// </summary>
        Dictionary<AbilityType, List<Rate>> bonusMap = new Dictionary<AbilityType, List<Rate>>() {
            { AbilityType.ATK, new List<Rate>(){Rate.toRate(0), Rate.toRate(10), Rate.toRate(20), Rate.toRate(30), Rate.toRate(40), Rate.toRate(50)} },
            { AbilityType.ATK_MAGIC, new List<Rate>(){Rate.toRate(0), Rate.toRate(10), Rate.toRate(20), Rate.toRate(30), Rate.toRate(40), Rate.toRate(50)} },
            { AbilityType.DEF, new List<Rate>(){Rate.toRate(0), Rate.toRate(10), Rate.toRate(20), Rate.toRate(30), Rate.toRate(40), Rate.toRate(50)} },
            { AbilityType.DEF_MAGIC, new List<Rate>(){Rate.toRate(0), Rate.toRate(10), Rate.toRate(20), Rate.toRate(30), Rate.toRate(40), Rate.toRate(50)} },
            { AbilityType.HP, new List<Rate>(){Rate.toRate(0), Rate.toRate(10), Rate.toRate(20), Rate.toRate(30), Rate.toRate(40), Rate.toRate(50)} },
            { AbilityType.MP, new List<Rate>(){Rate.toRate(0), Rate.toRate(10), Rate.toRate(20), Rate.toRate(30), Rate.toRate(40), Rate.toRate(50)} },
        };
        BattleSpeed battleSpeed;
        private System.Action<ActionObject> onDiedListener = (_) => { };
        Rate chainTimeAddedRate;

        public ChainSkill(Rate chainTimeAddedRate) 
        {
            this.chainTimeAddedRate = chainTimeAddedRate;
            var battleSpeedDao = new BattleSpeedDao();
            // Read once at construction and kept for GetSpeed and CurrentMaxSpeed.
            this.battleSpeed = battleSpeedDao.Get();
        }

        public bool IsChainStarted() 
        {
            return this.chain != 0;
        }

        public float GetRestTimeRate() 
        {
            return progressRate;
        }

        public int GetChain() 
        {
            return chain;
        }

        public void AddChain() 
        {
            chain++;
        }

        public void SetChain(int chain) 
        {
            this.chain = chain;
        }

        public void Reset() 
        {
            this.chain = 0;
            this.progressRate = 0f;
            // Listeners are invoked but not cleared, so every Reset notifies them again.
            onDiedListener(this); 
        }

        public Option<Rate> GetChainBonus(AbilityType t)
        {
            // Returns no bonus before the first chain, which also keeps the index below from
            // reaching -1.
            if (chain == 0)
            {
                return new None<Rate>();
            }
            // An ability type with no list in bonusMap yields None.
            return bonusMap.GetValueOption(t).FlatMap(bonusList => {
                // The chain is clamped to the list length and then reduced by one: chain 3 gives
                // index 2 (the Rate.toRate(20) entry), and chain 9 gives index 5 (the
                // Rate.toRate(50) entry).
                int index = (chain <= bonusList.Count ? chain : bonusList.Count) - 1;
                return bonusList.ZipWithIndex().Filter(l=> l.Item2 == index).Map (l => l.Item1).FirstOption();
            });
        }

        public long Id() 
        {
            // Fixed at -1L for every chain, whereas BattleSkill returns its skill id.
            return -1L;
        }

        /// <summary>
        /// 現在の速度を取得する
        /// </summary>
        public float GetSpeed() 
        {
            // Divides activeSpeed by CurrentMaxSpeed, so a larger CurrentMaxSpeed gives a smaller
            // speed value.
            return this.battleSpeed.activeSpeed / CurrentMaxSpeed();
        }

        /// <summary>
        /// 速度の最大値を取得する
        /// </summary>
        public float CurrentMaxSpeed() {
            float chainTime = this.battleSpeed.chainTime;
            // chainTime is truncated to an int before the added rate converts it.
            float rate = chainTimeAddedRate.convert((int)chainTime);
            return rate;
        }

        public BattleMonsterAction Action() 
        {
            var battleMonsterAction = BattleMonsterAction.Create();
            // Reset runs after the action completes, which ends the chain and notifies listeners.
            battleMonsterAction.AddOnActionAfter(_ => this.Reset());
            return battleMonsterAction;
        }

        public void OnRestart(ActionProgressObject obj) {}

        public void OnProgress(ActionProgressObject obj, float progressRate) {
            // Stores the latest progress so that GetRestTimeRate can return it.
            this.progressRate = progressRate;
        }

        public void OnPenaltyChanged(bool penalized) {}

        public ActionObjectType GetActionObjectType() {
            return ActionObjectType.ChargeSkillTimeLimit;
        }

        public void AddOnDiedListener(System.Action<ActionObject> diedListener) {
            onDiedListener += diedListener;
        }

        public bool IsQuick()
        {
            return false;
        }
    }
}
