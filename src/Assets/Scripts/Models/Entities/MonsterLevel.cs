/*
 * One row of a level table: a level number and the exp at which it is reached.
 */
namespace Selririx.Moefan.Models.Entities {
  public class MonsterLevel {
    public int level;
    public long exp;
  }
}
