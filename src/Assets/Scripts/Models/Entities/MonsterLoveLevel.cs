/*
 * Holds a monster's love level and exp, and decides which skill slots are unlocked.
 */
namespace Selririx.Moefan.Models.Entities {
  public class MonsterLoveLevel {
    public static int Skill1UnlockLevel = 1;
    public static int Skill2UnlockLevel = 2;
    public static int Skill3UnlockLevel = 3;
    public static int LeaderSkillUnlockLevel = 4;

    public int level;
    public long exp;

    /// <summary>
    /// A slot stays locked while level is below its static threshold. At level 2, skills 1 and 2
    /// are open, while skill 3 and the leader skill stay locked.
    /// </summary>
    public bool IsSkill1Locked () {
      return this.level < Skill1UnlockLevel;
    }

    public bool IsSkill2Locked () {
      return this.level < Skill2UnlockLevel;
    }

    public bool IsSkill3Locked () {
      return this.level < Skill3UnlockLevel;
    }

    public bool IsLeaderSkillLocked () {
      return this.level < LeaderSkillUnlockLevel;
    }
  }
}
