/*
 * Holds one owned monster's state: ids, level, exp, stat bonuses, three skill levels, love level
 * data and the master Monster. Level, exp, bonuses and skill levels sit in EncryptInt or
 * EncryptLong wrappers, all starting at 0. They are reached through properties that pass through
 * each wrapper's Value; the other fields are plain.
 */
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Models.Entities
{
    public class UserMonster
    {
        EncryptInt _level = new EncryptInt(0);
        /// <summary>獲得経験値。次ランクで0になる</summary>
        public EncryptLong _exp = new EncryptLong(0);
        EncryptInt _lifePointPlus = new EncryptInt(0);
        EncryptInt _attackPowerPlus = new EncryptInt(0);
        EncryptInt _curePowerPlus = new EncryptInt(0);
        EncryptInt _speedPlus = new EncryptInt(0);
        EncryptInt _skill1Level = new EncryptInt(0);
        EncryptInt _skill2Level = new EncryptInt(0);
        EncryptInt _skill3Level = new EncryptInt(0);

        public long id;
        public long userId;
        public int level { get { return _level.Value; } set { _level.Value = value;}}
        public MonsterLoveLevel currentLoveLevel;
        public MonsterLoveLevel nextLoveLevel;
        /// <summary>非公開。nextLoveLevelが設定されていない時は不正な値</summary>
        public long loveExp;
        /// <summary>
        /// Gives None when nextLoveLevel is null, otherwise a Some wrapping the same object, so
        /// callers must check before reading it.
        /// </summary>
        public Option<MonsterLoveLevel> NextLoveLevel
        {
            get { return nextLoveLevel == null ? (Option<MonsterLoveLevel>)new None<MonsterLoveLevel>() : new Some<MonsterLoveLevel>(nextLoveLevel); }
        }
        public long exp { get { return _exp.Value; } set { _exp.Value = value; } }
        public int lifePointPlus { get { return _lifePointPlus.Value; } set { _lifePointPlus.Value = value; } }
        public int attackPowerPlus { get { return _attackPowerPlus.Value; } set { _attackPowerPlus.Value = value; } }
        public int curePowerPlus { get { return _curePowerPlus.Value; } set { _curePowerPlus.Value = value; } }
        public int speedPlus { get { return _speedPlus.Value; } set { _speedPlus.Value = value; } }
        public int skill1Level { get { return _skill1Level.Value; } set { _skill1Level.Value = value; } }
        public int skill2Level { get { return _skill2Level.Value; } set { _skill2Level.Value = value; } }
        public int skill3Level { get { return _skill3Level.Value; } set { _skill3Level.Value = value; } }
        /// <summary>非公開</summary>
        public bool protection;
        public string gotTime;
        public Monster monster;
        
    }
}
