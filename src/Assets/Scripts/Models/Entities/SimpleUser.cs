/*
 * Compact user profile with ids, nickname, level, leader monster and last access time.
 */
namespace Selririx.Moefan.Models.Entities {
  using System;
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder, EnumString(typeof(Monster.Category))]
  public class SimpleUser : BaseEntity {
    public long id;
    public string aliasId;
    public string nickname;
    public int level;
    public string lastAccessedTime;

    public UserMonster leaderUserMonster;

    /// <summary>
    /// Parsed from lastAccessedTime by the inherited Parse each time it is read.
    /// </summary>
    public DateTime LastAccessedTime {
      get {
        return this.Parse (this.lastAccessedTime);
      }
    }
  }
}
