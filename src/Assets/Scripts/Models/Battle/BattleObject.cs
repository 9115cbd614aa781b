/*
 * Models anything that can be hit in battle, together with its list of status effects. Accept,
 * Dispel and the query methods all share extraStatusList, and GetEnableExtraStatus prunes disabled
 * entries from it each time it is called, so every Is* check also cleans the list. ReceiveAttack,
 * ReceiveFixedAttack and ReceiveRatioAttack work out a damage number from the status-corrected
 * parameters and pass it to DoReceiveDamage. There, an active barrier absorbs the whole hit;
 * otherwise the subclass's ReceiveDamage applies it. BattleDamage and RecoverPower are small lists
 * of damage details and recovery amounts.
 */
using JsonFx.Json;
using System.Collections.Generic;
using System;
using UniRx;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Battle.Status;

namespace Selririx.Moefan.Models.Battle {
    public class BattleDamage {
        private List<DamageDetail> values;

        public Element Element { get; set; }

        public BattleDamage() {
            values = new List<DamageDetail>();
        }

        public void Add(DamageDetail d) {
            values.Add(d);
        }

        /// <summary>
        /// Returns the internal list itself, so changes a caller makes to it also change this
        /// object.
        /// </summary>
        public List<DamageDetail> GetDamage() {
           return values;
        }
    }

    public class RecoverPower {
        private List<int> values;

        public RecoverPower() {
            values = new List<int>();
        }

        public RecoverPower(int v) {
            values = new List<int>();
            Add(v);
        }

        public void Add(int d) {
            values.Add(d);
        }

        public List<int> GetRecoverPower() {
            return values;
        }
    }

    public abstract class BattleObject : ExtraStatusAcceptable {
        public List<ExistentExtraStatus> extraStatusList = new List<ExistentExtraStatus>();

        protected BattleObject() {
        }

        public abstract BattleMonsterParameter GetParameter();

        /// <summary>
        /// A resisted status is dropped and returns an empty list. A duplicate of an existing
        /// status is not added again; only the larger EffectCount is kept. For example, an existing
        /// count of 2 and an incoming 3 give 3, while an incoming 1 leaves 2. When not resisted,
        /// the list holds just this object.
        /// </summary>
        public virtual List<ExtraStatusAcceptable> Accept(ExistentExtraStatus extraStatus) {
            if (CanResist(extraStatus)) {
                return new List<ExtraStatusAcceptable>();
            }

            var prevExtraStatusOption = extraStatusList.FindOption(l => extraStatus.ExtraStatus.IsDuplicate(l.ExtraStatus));
            if (prevExtraStatusOption.IsDefined()) {
                var effectCount = prevExtraStatusOption.Get().EffectCount;
                if (extraStatus.EffectCount > effectCount) {
                    prevExtraStatusOption.Get().EffectCount = extraStatus.EffectCount;
                }
            } else {
                extraStatusList.Add(extraStatus);
            }
            
            var resultList = new List<ExtraStatusAcceptable>();
            resultList.Add(this);
            return resultList;
        }

        /// <summary>
        /// Only the first ResistDebuffStatus and the first ResistStunStatus in the list are
        /// checked. A match needs the incoming status's exact runtime type to appear in that
        /// status's ResistType, so subclasses do not count.
        /// </summary>
        protected bool CanResist(ExistentExtraStatus extraStatus) {
            var resistDebuffStatusOption = extraStatusList.FindOption(l => l.ExtraStatus is ResistDebuffStatus);
            if (resistDebuffStatusOption.IsDefined()) {
                var resistStatus = resistDebuffStatusOption.Get().ExtraStatus as ResistDebuffStatus;

                var isSameOption = resistStatus.ResistType().FindOption(l => l == extraStatus.ExtraStatus.GetType());
                if (isSameOption.IsDefined()) {
                    return true;
                }
            }

            var resistStunOption = extraStatusList.FindOption(l => l.ExtraStatus is ResistStunStatus);
            if (resistStunOption.IsDefined()) {
                var resistStunStatus = resistStunOption.Get().ExtraStatus as ResistStunStatus;

                var isSameOption = resistStunStatus.ResistType().FindOption(l => l == extraStatus.ExtraStatus.GetType());
                if (isSameOption.IsDefined()) {
                    return true;
                }
            }

            return false;
        }

        public virtual List<ExtraStatusAcceptable> Dispel(ExistentExtraStatus extraStatus) {
            extraStatusList.Remove(extraStatus);

            var resultList = new List<ExtraStatusAcceptable>();
            resultList.Add(this);
            return resultList;
        }

        /// <summary>
        /// Matches by exact runtime type. The matches are collected first and then dispelled one by
        /// one, and the removed entries are returned.
        /// </summary>
        public virtual List<ExistentExtraStatus> DispelByType(System.Type t) {
            var statuses = extraStatusList.Filter(e => e.ExtraStatus.GetType() == t);
            foreach(var status in statuses) {
                Dispel(status);
            }

            return statuses;
        }

        /// <summary>
        /// Has a side effect: every entry that is no longer enabled is dispelled before the enabled
        /// ones are returned.
        /// </summary>
        public virtual List<ExistentExtraStatus> GetEnableExtraStatus() {
            var disableList = extraStatusList.Filter(x => !x.IsEnable());
            disableList.ForEach(x => { 
                Dispel(x);
            });

            return extraStatusList.Filter(x => x.IsEnable());
        }

        /// <summary>
        /// Barrier statuses are skipped here, so a barrier's EffectCount only goes down when
        /// DoReceiveDamage subtracts damage from it.
        /// </summary>
        public virtual void ProgressExtraStatus() {
            var least = GetEnableExtraStatus().Filter(a => !(a.ExtraStatus is BarrierStatus));
            least.ForEach(a => {
                a.Progress();
            });
        }

        public abstract bool IsAlive();

        public virtual bool CanAction() {
            return !(IsStun() || IsSleep() || IsBind());
        }

        public virtual bool IsStun() {
            return GetEnableExtraStatus().Find(e => e.ExtraStatus is StunStatus) != null;
        }

        public virtual bool IsSilence() {
            return GetEnableExtraStatus().Find(e => e.ExtraStatus is SilenceStatus) != null;
        }

        public virtual bool IsSleep() {
            return GetEnableExtraStatus().Find(e => e.ExtraStatus is SleepStatus) != null;
        }

        public virtual bool IsPoison() {
            return GetPoisonStatus().Count >= 1;
        }

        public virtual List<ExistentExtraStatus> GetPoisonStatus() {
            return GetEnableExtraStatus().Filter(e => e.ExtraStatus is PoisonStatus);
        }

        public virtual bool UseBarrier() {
            return GetBarrierStatus().IsDefined();
        }

        public virtual Option<ExistentExtraStatus> GetBarrierStatus() {
            return GetEnableExtraStatus().FindOption(e => e.ExtraStatus is BarrierStatus);
        }

        public virtual bool IsBind() {
            return GetEnableExtraStatus().Find(e => e.ExtraStatus is BindStatus) != null;
        }

        public virtual int GetBindTurn() {
            var extraStatus = GetEnableExtraStatus().Find(e => e.ExtraStatus is BindStatus);
            if (extraStatus != null) {
                return extraStatus.EffectCount;
            }

            return 0;
        }

        /// <summary>
        /// Folds every enabled status's Apply into one correction, starting from a fresh
        /// MonsterParameterCorrection and following the order of the list.
        /// </summary>
        public virtual MonsterParameterCorrection ApplyExtraStatus() {
            var mpc = new MonsterParameterCorrection();
            
            foreach(var e in GetEnableExtraStatus()) {
                mpc = e.ExtraStatus.Apply(mpc);
            }

            return mpc;
        }
        
        public virtual bool HasCritical() {
            return true;
        }

        public virtual bool HasElementBonus() {
            return true;
        }

        public virtual string GetNormalAttackEffectPattern() {
            return "attack_effect_{0}".Formats(GetParameter().Element.ToString().ToLower());
        }

        public abstract Option<BattleObject> GetTeam();

        /// <summary>
        /// Applies the defender's status-corrected defense and resistances to the hit. Critical and
        /// element modifiers are gathered into mpc2.attackPower and applied to AttackBase before
        /// defense is subtracted. Resistances are applied after that, and the barrier is checked
        /// last.
        /// </summary>
        public virtual AttackResult ReceiveAttack(BattleObject attacker, AttackInfo attackInfo) {
            var myParam = GetParameter();
            var clientElement = attackInfo.AttackElement;
            var myElement = myParam.Element;

            var mpc = ApplyExtraStatus();
            var appliedParam = mpc.Apply(myParam);

            var mpc2 = new MonsterParameterCorrection();

            /************
             * 1.クリティカル計算
             ************/
            bool isCritical = false;
            if(attacker.HasCritical()) {
                // A critical happens when a uniform roll in [0, 1) falls below BattleCriticalRate,
                // and it adds BattleCriticalEnhanced to the attack rate.
                isCritical = UnityEngine.Random.Range(0f, 1f) < GlobalSetting.BattleCriticalRate;
                if (isCritical) {
                    mpc2.attackPower += GlobalSetting.BattleCriticalEnhanced;
                }
            }

            /************
             * 2.属性計算
             ************/
            bool isEnhanced = false;
            bool isWeaken = false;
            if(attacker.HasElementBonus()) {
                if (Elements.IsEnhanced(clientElement, myElement)) {
                    UnityEngine.Debug.Log("isEnhanced:::[" + clientElement + "] > [" + myElement + "]");
                    mpc2.attackPower += GlobalSetting.BattleElementEnhanced;
                    isEnhanced = true;
                }

                // Enhanced and weakened are checked separately, so if Elements reported both, both
                // amounts would be added to the rate.
                if (Elements.IsWeaken(clientElement, myElement)) {
                    UnityEngine.Debug.Log("isWeaken:::[" + clientElement + "] > [" + myElement + "]");
                    mpc2.attackPower += GlobalSetting.BattleElementWeaken;
                    isWeaken = true;
                }
            }

            var attackPower = mpc2.attackPower.convert(attackInfo.AttackBase);
            // 防御貫通の場合は防御力を無視する
            var df = attackInfo.IsDefenseThrough ? 0 : appliedParam.DefensePoint;
            // Damage never drops below 1 here. For example, 100 power against 30 defense gives 70,
            // and 100 against 120 gives 1.
            var damage = (int)UnityEngine.Mathf.Max(attackPower - df, 1); 
            UnityEngine.Debug.Log(":::Damage:::" + damage + ", Defense:::" + df);

            /************
             * 4.耐性計算
             ************/
            mpc.resist.ForEach(l => {
                if (l.Element == clientElement) {
                    damage = l.Rate.convert(damage);
                }
            });

            damage = UnityEngine.Mathf.Max(damage, 1);
            UnityEngine.Debug.Log(":::Resist Element FinalDamage:::" + damage + ", Defense:::" + df);

            /************
             * 5.バリア計算
             ************/
            var realDamage = DoReceiveDamage(attacker, damage);

            // The detail records the base power, the computed damage and the damage actually
            // taken, which is 0 when a barrier absorbed the hit.
            var damageDetail = DamageDetail.Create(this, attackInfo.AttackBase, damage, realDamage, isEnhanced, isWeaken, isCritical);
            return new AttackResult(new List<DamageDetail> { damageDetail });
        }

        /// <summary>
        /// Skips the critical, element and resistance steps. When defense is ignored, power is used
        /// unchanged with no minimum of 1; otherwise defense is subtracted and the result is
        /// clamped to at least 1.
        /// </summary>
        public virtual AttackResult ReceiveFixedAttack(BattleObject attacker, int power, bool isDefenseThrough) {
            var myParam = GetParameter();
            var mpc = ApplyExtraStatus();
            var appliedParam = mpc.Apply(myParam);

            // 防御貫通の場合は防御力を無視する
            var df = isDefenseThrough ? 0 : appliedParam.DefensePoint;

            var damage = power;
            if (!isDefenseThrough) {
                damage = (int)UnityEngine.Mathf.Max(power - df, 1);
            }
            
            var realDamage = DoReceiveDamage(attacker, damage);

            var damageDetail = DamageDetail.Create(this, damage, damage, realDamage, false, false, false);
            return new AttackResult(new List<DamageDetail> { damageDetail });
        }

        public virtual AttackResult ReceiveRatioAttack(BattleObject attacker, Rate rate, bool isDefenseThrough) {
            var myParam = GetParameter();
            var mpc = ApplyExtraStatus();
            var appliedParam = mpc.Apply(myParam);

            // The damage is a rate of the target's own status-corrected current LifePoint, which
            // then goes through the fixed-damage path.
            var damage = rate.convert(appliedParam.LifePoint);
            return ReceiveFixedAttack(attacker, damage, isDefenseThrough);
        }

        /// <summary>
        /// While a barrier is enabled, it takes the whole hit: its EffectCount drops by the damage,
        /// no damage reaches ReceiveDamage, and 0 is reported as the damage taken.
        /// </summary>
        private int DoReceiveDamage(BattleObject attacker, int damage) {
            if (UseBarrier()) {
                var barrier = GetBarrierStatus().Get();
                barrier.EffectCount -= damage;
                return 0;
            } else {
                ReceiveDamage(attacker, damage);
                return damage;
            }
        }

        public abstract void ReceiveDamage(BattleObject attacker, int damage);

        public abstract RecoverResult ReceiveRecover(BattleObject target, RecoverPower recoverPower);
    }
}
