/*
 * Carries just the id of the quest to start.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class QuestStartRequest {
    public long questId;
  }
}
