/*
 * Pair of area and quest ids that identifies a played quest.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class PlayedQuest : BaseEntity {
    public long areaId;
    public long questId;
  }
}
