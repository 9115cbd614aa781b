/*
 * Result of selling monsters: the gold gained and the accompanying user record.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class MonsterSellResult {
    public long gotGold;
    public User user;
  }
}
