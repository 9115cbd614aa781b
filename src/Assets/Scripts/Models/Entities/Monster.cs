/*
 * Monster master record with identity and display fields, four skill slots, and min and max stats.
 * Every stat sits in an EncryptLong field and is exposed as a long property that reads and writes
 * its Value. Category and element are stored as strings and parsed on each call. Static helpers
 * sort a rarity number into three bands.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Utils;

  public class Monster {
    public enum Category {
      Normal,
      Enhancement,
        Gold,
      Evolution,
      HpPlus,
      AttackPlus,
      CurePlus,
      SpeedPlus,
      SkillHeart,
      Enemy,
        AllSkillHeart,
    }

    /// <summary>
    /// Backing stores for the nine stat properties below; each starts at 0 until its setter assigns
    /// a value.
    /// </summary>
    private EncryptLong _minLifePoint = new EncryptLong (0);
    private EncryptLong _minAttackPower = new EncryptLong (0);
    private EncryptLong _minCurePower = new EncryptLong (0);
    private EncryptLong _minSpeed = new EncryptLong (0);

    private EncryptLong _maxLifePoint = new EncryptLong (0);
    private EncryptLong _maxAttackPower = new EncryptLong (0);
    private EncryptLong _maxCurePower = new EncryptLong (0);
    private EncryptLong _maxSpeed = new EncryptLong (0);

    private EncryptLong _defensePower = new EncryptLong (0);

    public long id;
    public string name;
    public string description;
    public string category;
    public int subCategory;
    public string race;
    public int rarity;
    public string element;

    public Skill skill1;
    public Skill skill2;
    public Skill skill3;
    public Skill leaderSkill;

    public long baseMonsterId;
    public long battleImageMonsterId;

    public string targetRace;
    public long displayOrder;

    public string characterVoiceName;
    /// <summary>
    /// Each stat property only forwards to the matching EncryptLong Value, and the same pattern
    /// repeats for all nine stats.
    /// </summary>
    public long minLifePoint {
      get {
        return this._minLifePoint.Value;
      }
      set {
        this._minLifePoint.Value = value;
      }
    }
    public long minAttackPower {
      get {
        return this._minAttackPower.Value;
      }
      set {
        this._minAttackPower.Value = value;
      }
    }
    public long minCurePower {
      get {
        return this._minCurePower.Value;
      }
      set {
        this._minCurePower.Value = value;
      }
    }
    public long minSpeed {
      get {
        return this._minSpeed.Value;
      }
      set {
        this._minSpeed.Value = value;
      }
    }

    public long maxLifePoint {
      get {
        return this._maxLifePoint.Value;
      }
      set {
        this._maxLifePoint.Value = value;
      }
    }
    public long maxAttackPower {
      get {
        return this._maxAttackPower.Value;
      }
      set {
        this._maxAttackPower.Value = value;
      }
    }
    public long maxCurePower {
      get {
        return this._maxCurePower.Value;
      }
      set {
        this._maxCurePower.Value = value;
      }
    }
    public long maxSpeed {
      get {
        return this._maxSpeed.Value;
      }
      set {
        this._maxSpeed.Value = value;
      }
    }
    public long defensePower {
      get {
        return this._defensePower.Value;
      }
      set {
        this._defensePower.Value = value;
      }
    }

    public Category GetCategory () {
      return GetCategory (this.category);
    }

    /// <summary>
    /// True for either heart category; each comparison parses the category string again.
    /// </summary>
    public bool IsCategorySkillHeartOrAllSkillHeart () {
      return (this.GetCategory () == Category.SkillHeart ||
        this.GetCategory () == Category.AllSkillHeart);
    }

    /// <summary>
    /// True only for HpPlus, AttackPlus, CurePlus and SpeedPlus; every other category gives false.
    /// </summary>
    public bool IsCategoryPlus () {
      return (this.GetCategory () == Category.HpPlus ||
              this.GetCategory () == Category.AttackPlus ||
              this.GetCategory () == Category.CurePlus ||
              this.GetCategory () == Category.SpeedPlus);
    }

    public Element GetElement () {
      return Elements.GetElement (this.element);
    }

    /// <summary>
    /// A baseMonsterId of 0 falls back to the monster's own id. For example, id 42 with base 0
    /// gives 42, while id 42 with base 7 gives 7.
    /// </summary>
    public long GetImageId () {
      if (this.baseMonsterId == 0)
        return this.id;

      return this.baseMonsterId;
    }

    /// <summary>
    /// Same fallback as GetImageId, but driven by battleImageMonsterId.
    /// </summary>
    public long GetBattleImageId () {
      if (this.battleImageMonsterId == 0)
        return this.id;

      return this.battleImageMonsterId;
    }

    /// <summary>
    /// Shared by Monster, MonsterParameter and SimpleMonster to turn a category string into the
    /// enum through Enum&lt;Category&gt;.Parse.
    /// </summary>
    public static Category GetCategory (string name) {
      return Enum<Category>.Parse (name, true);
    }

    /// <summary>
    /// The bands split at 3: below 3 is normal, exactly 3 is rare and above 3 is super rare. So 2,
    /// 3 and 5 each land in a different band, and every int falls in exactly one.
    /// </summary>
    public static bool IsNormalRarity (int rarity) {
      return (rarity < 3);
    }

    public static bool IsRareRarity (int rarity) {
      return (3 == rarity);
    }

    public static bool IsSuperRareRarity (int rarity) {
      return (3 < rarity);
    }
  }
}
