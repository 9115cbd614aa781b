/*
 * Holds one skill's settings, with ability, target and element stored as strings and power,
 * duration and action count kept in EncryptInt wrappers behind plain int properties. The Get
 * methods parse those strings into enums each time they are called and throw
 * InvalidEnumArgumentException when a name does not match a member. CopyWithLevel builds a leveled
 * copy so the shared parameter keeps its base values.
 */
using System;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class SkillParameter : BaseEntity
    {
        public long id;
        public string ability;
        public string target;
        public bool isDefenseThrough;
        public string element;
        /// <summary>演出用の定数。</summary>
        public string effectPattern;
        public SkillWorkCondition skillWorkCondition;

        /// <summary>
        /// The three numbers live only in these wrappers, and the int properties below read and
        /// write them through Value.
        /// </summary>
        private EncryptInt _power = new EncryptInt(0);
        private EncryptInt _duration = new EncryptInt(0);
        private EncryptInt _actionCount = new EncryptInt(0);

        public int power
        {
            get { return _power.Value; }
            set { _power.Value = value; }
        }
        public int duration
        {
            get { return _duration.Value; }
            set { _duration.Value = value; }
        }
        /// <summary>
        /// 行動回数。
        /// </summary>
        public int actionCount
        {
            get { return _actionCount.Value; }
            set { _actionCount.Value = value; }
        }

        public enum Ability
        {
            Attack,
            CurePowerAttack,
            FixedAttack,
            RatioAttack,
            Heal,
            AttackUp,
            CurePowerUp,
            SpeedUp,
            LifePointUp,
            ChainTimeUp,
            GoldUp,
            MonsterExpUp,
            ResistUp,
            AttackDown,
            CurePowerDown,
            SpeedDown,
            ResistExtraStatus,
            ResistStun,
            Poison,
            Stun,
            Sleep,
            Silence,
            Barrier,
            Bind,
            DispelDebuff,
            DispelBuff,
        }

        public enum Target
        {
            Self,
            Other,
            SelfTeam,
            OtherTeam,
            OtherRandom,
        }

        public Element GetElement()
        {
            // A null element means Element.All rather than an error, but a non-null string that
            // matches no member still throws.
            if (element == null) return Element.All;
            var result = Enum<Element>.ParseOption(element, true);
            if (result.IsDefined()) return result.Get();
            throw new System.ComponentModel.InvalidEnumArgumentException();
        }
        public Ability GetAbility()
        {
            return GetAbility(this.ability);
        }
        public Target GetTarget()
        {
            return GetTarget(this.target);
        }
        public bool IsSelfTarget()
        {
            var target = GetTarget();
            // Both Self and SelfTeam count as self targets, while OtherTeam and OtherRandom do
            // not.
            return target == Target.Self || target == Target.SelfTeam;
        }
        public bool NeedTarget()
        {
            var t = GetTarget();
            // This returns true only for Other, so OtherTeam and OtherRandom give false.
            return t == Target.Other;
        }
        /// <summary>スキルレベル分を加えた複製。元のパラメータは同じスキルの他のUserSkillも使うため変えない。</summary>
        public SkillParameter CopyWithLevel(int powerPlus, int durationPlus)
        {
            // The clone keeps every other field, and the three wrappers are then replaced with new
            // ones built from the summed values. For example, power 100 with powerPlus 20 gives a
            // copy with 120 while the original still reads 100; actionCount carries over
            // unchanged.
            var copy = (SkillParameter)MemberwiseClone();
            copy._power = new EncryptInt(power + powerPlus);
            copy._duration = new EncryptInt(duration + durationPlus);
            copy._actionCount = new EncryptInt(actionCount);
            return copy;
        }
        /// <summary>
        /// These static parsers also work on raw names without an instance, and they throw
        /// InvalidEnumArgumentException when the result is not a defined member.
        /// </summary>
        public static Ability GetAbility(string name)
        {
            var result = Enum<Ability>.ParseOption(name, true);
            if (result.IsDefined()) return result.Get();
            throw new System.ComponentModel.InvalidEnumArgumentException();
        }
        public static Target GetTarget(string name)
        {
            var result = Enum<Target>.ParseOption(name, true);
            if (result.IsDefined()) return result.Get();
            throw new System.ComponentModel.InvalidEnumArgumentException();
        }
    }

}
