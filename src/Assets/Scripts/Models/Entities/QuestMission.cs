/*
 * Quest mission with an id, a name, a completion flag and its reward.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Utils.Attributes;
  using Selririx.Moefan.Utils;

  [EntityCoder]
  public class QuestMission {
    public long id;
    public string name;
    public bool isCompleted;
    public QuestMissionReward reward;
  }
}
