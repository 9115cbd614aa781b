/*
 * Drop entry naming the dropped monster and whether it is the plus version.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class QuestMonsterDrop : BaseEntity {
    // ドロップしたモンスター
    public UserMonster monster;

    // 進化版ドロップならtrue
    public bool isPlus;
  }
}
