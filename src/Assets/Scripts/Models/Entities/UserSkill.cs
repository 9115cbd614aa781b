/*
 * Builds a user-facing view of a skill by combining a static Skill definition with a chosen level,
 * a lock flag and the love level needed to unlock it. The public factory methods pick the skill
 * slot (leader, or 1 to 3) and pass the data to a private constructor. That constructor looks up
 * the matching SkillLevel and copies each present skill parameter with that level's power and
 * duration. Level and recast live in EncryptInt wrappers behind properties. The query methods
 * answer targeting, max-level and attack-element questions by scanning the copied parameters or
 * the skill's level table.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using Selririx.Moefan.Utils;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class UserSkill {
    public readonly long id;

    public readonly string name;
    public readonly string description;
    public readonly string iconPattern;

    public readonly bool isChainInitiation;

    public readonly string voiceId;

    public Skill skill;
    private SkillLevel skillLevel;

    public readonly List<SkillParameter> skillParameters;

    private bool isLocked;

    private int unlockLevel;

    /// <summary>
    /// Level and recast are held only in these wrappers, and the properties below read and write
    /// their Value.
    /// </summary>
    private EncryptInt _level = new EncryptInt (0);
    private EncryptInt _recast = new EncryptInt (0);

    private UserSkill (Skill skill, int level, bool isLocked, int unlockLevel) {
      this.skill = skill;
      // Picks the SkillLevel entry whose level equals the requested one; its recast and per-slot
      // power and duration feed the fields set below.
      this.skillLevel = this.skill.levels.Find (l => l.level == level);
      this.skillParameters = new List<SkillParameter> ();

      this.id = skill.id;
      this.name = skill.name;
      this.description = skill.description;
      this.iconPattern = skill.iconPattern;

      this.level = level;
      this.recast = this.skillLevel.recast;
      this.isChainInitiation = skill.isChainInitiation;
      this.voiceId = skill.voiceId;

      this.isLocked = isLocked;
      this.unlockLevel = unlockLevel;

      // Slots are checked in order 1 to 3 and only non-null ones are added, so the list holds 0 to
      // 3 entries and an index need not match a slot number. For example, an empty slot 1 and a
      // filled slot 2 give one entry at index 0.
      if (this.skill.skillParameter1 != null) {
        this.skillParameters.Add (this.skill.skillParameter1.CopyWithLevel (this.skillLevel.power1, this.skillLevel.duration1));
      }
      if (this.skill.skillParameter2 != null) {
        this.skillParameters.Add (this.skill.skillParameter2.CopyWithLevel (this.skillLevel.power2, this.skillLevel.duration2));
      }
      if (this.skill.skillParameter3 != null) {
        this.skillParameters.Add (this.skill.skillParameter3.CopyWithLevel (this.skillLevel.power3, this.skillLevel.duration3));
      }
    }

    public int level {
      get {
        return this._level.Value;
      }
      set {
        this._level.Value = value;
      }
    }

    public int recast {
      get {
        return this._recast.Value;
      }
      set {
        this._recast.Value = value;
      }
    }

    /// <summary>
    /// A leader skill is always built at level 1, and its lock state comes from the monster's
    /// current love level. Returns None when the monster has no leader skill.
    /// </summary>
    public static Option<UserSkill> CreateForLeaderSkill (UserMonster userMonster) {
      if (userMonster.monster.leaderSkill != null) {
        return new Some<UserSkill> (new UserSkill (userMonster.monster.leaderSkill, 1, userMonster.currentLoveLevel.IsLeaderSkillLocked (), MonsterLoveLevel.LeaderSkillUnlockLevel));
      }

      return new None<UserSkill> ();
    }

    /// <summary>
    /// Builds an unlocked level 1 leader skill from a bare Skill, with no monster needed.
    /// </summary>
    public static UserSkill CreateByLeaderSkill (Skill skill) {
      return new UserSkill (skill, 1, false, MonsterLoveLevel.LeaderSkillUnlockLevel);
    }

    /// <summary>
    /// The index only selects the unlock level here, and any index other than 1 to 3 gives 0.
    /// </summary>
    public static UserSkill CreateBySkill (Skill skill, int index) {
      var unlockLevel = GetUnlockLevel (index);
      return new UserSkill (skill, 1, false, unlockLevel);
    }

    /// <summary>
    /// An index outside 1 to 3, or an empty slot, leaves skill null and returns None.
    /// </summary>
    public static Option<UserSkill> CreateForSkill (UserMonster userMonster, int index) {
      Skill skill = null;
      int level = 0;
      bool isLocked = true;
      var unlockLevel = GetUnlockLevel (index);

      if (index == 1) {
        skill = userMonster.monster.skill1;
        level = userMonster.skill1Level;
        isLocked = userMonster.currentLoveLevel.IsSkill1Locked ();

      } else if (index == 2) {
        skill = userMonster.monster.skill2;
        level = userMonster.skill2Level;
        isLocked = userMonster.currentLoveLevel.IsSkill2Locked ();
      } else if (index == 3) {
        skill = userMonster.monster.skill3;
        level = userMonster.skill3Level;
        isLocked = userMonster.currentLoveLevel.IsSkill3Locked ();
      }

      if (skill != null) {
        return new Some<UserSkill> (new UserSkill (skill, level, isLocked, unlockLevel));
      }

      return new None<UserSkill> ();
    }

    private static int GetUnlockLevel (int index) {
      if (index == 1)
        return MonsterLoveLevel.Skill1UnlockLevel;
      if (index == 2)
        return MonsterLoveLevel.Skill2UnlockLevel;
      if (index == 3)
        return MonsterLoveLevel.Skill3UnlockLevel;

      return 0;
    }

    public bool IsLocked () {
      return this.isLocked;
    }

    public bool IsUnlocked () {
      return !IsLocked ();
    }

    public int GetNecessaryToUnlockLoveLevel () {
      return this.unlockLevel;
    }

    public bool IsSelfTarget () {
      return this.skillParameters.Exists (l => l.IsSelfTarget ());
    }

    /// <summary>
    /// Treats the skill as maxed when the level table has no entry for level + 1. For example, at
    /// level 3 with levels 1 to 3 defined, the lookup for 4 finds nothing and this returns true.
    /// </summary>
    public bool IsSkillLevelMax () {
      return this.skill.levels.Find (l => l.level == this.level + 1) == null;
    }

    public bool NeedTarget () {
      return this.skillParameters.Exists (l => l.NeedTarget ());
    }

    /// <summary>
    /// True if any parameter's ability is Attack or CurePowerAttack.
    /// </summary>
    public bool HasAbilityAttack () {
      return this.skillParameters.Exists (delegate(SkillParameter l) {
        SkillParameter.Ability a = l.GetAbility ();
        if (a == SkillParameter.Ability.Attack) {
          return true;
        } else if (a == SkillParameter.Ability.CurePowerAttack) {
          return true;
        } else {
          return false;
        }
      });
    }

    /// <summary>
    /// Gathers the distinct non-None elements of the Attack and CurePowerAttack parameters and
    /// returns one only if exactly one exists. Two parameters of the same element give that
    /// element, while two different elements give Element.None, as does a skill with no attack.
    /// </summary>
    public Element GetAttackElement () {
      if (HasAbilityAttack ()) {
        List<Element> elements = new List<Element> ();
        this.skillParameters.ForEach (delegate(SkillParameter l) {
          SkillParameter.Ability a = l.GetAbility ();
          Element e = Element.None;
          if (a == SkillParameter.Ability.Attack) {
            e = l.GetElement ();
          } else if (a == SkillParameter.Ability.CurePowerAttack) {
            e = l.GetElement ();
          }
          if (e != Element.None && !elements.Exists (delegate(Element ll) {
                return ll == e;
              }))
            elements.Add (e);
        });

        if (elements.Count == 1) {
          return elements [0];
        }
      }

      return Element.None;
    }

  }
}
