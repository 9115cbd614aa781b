/*
 * Compact owned monster: its id, the owner's id, a level and a SimpleMonster.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class SimpleUserMonster : BaseEntity {
    public long id;
    public long userId;
    public int level;
    public SimpleMonster monster;
  }
}
