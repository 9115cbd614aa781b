/*
 * Result of a quest point recovery: the stone spent, and the user before and after.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class RecoverQuestPointResult {
    public long reduceStone;
    public User beforeUser;
    public User afterUser;
  }
}
