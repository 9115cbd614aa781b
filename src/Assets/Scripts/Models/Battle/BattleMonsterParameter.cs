/*
 * Holds plain battle data: a monster's stat block, with life, attack, cure, defense, speed,
 * element and per-element resistances, plus AttackInfo, which describes one incoming hit by its
 * base power, element and whether it ignores defense.
 */
using JsonFx.Json;
using System.Collections.Generic;
using UniRx;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Battle.Status;

namespace Selririx.Moefan.Models.Battle {
    public class BattleMonsterParameter {
        public long MaxLifePoint { get; set; }
        public long LifePoint { get; set; }
        public long AttackPoint { get; set; }
        public long CurePower { get; set; }
        public long DefensePoint { get; set; }
        public long ActiveSpeed { get; set; }
        public Element Element { get; set; }
        public List<MonsterElementResist> Resist { get; set; }

        public BattleMonsterParameter() {
            // Resist starts as an empty list rather than null, so it can be iterated before
            // anything is added.
            Resist = new List<MonsterElementResist>();
        }
    }

    /// <summary>
    /// Immutable once built. IsDefenseThrough makes the receiver treat its defense as 0.
    /// </summary>
    public class AttackInfo {
        public long AttackBase { get; private set; }
        public Element AttackElement { get; private set; }
        public bool IsDefenseThrough { get; private set; }

        public AttackInfo(long attack, Element element, bool isDefenseThrough) {
            AttackBase = attack;
            AttackElement = element;
            IsDefenseThrough = isDefenseThrough;
        }
    }
}
