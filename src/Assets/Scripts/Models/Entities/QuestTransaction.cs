/*
 * State of a started quest: its id, an expiry time string, the user, the monster list, the quest
 * and the area.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class QuestTransaction : BaseEntity {
    public long id;
    public string expiryTime;
    public User user;
    public List<UserMonster> monsters;
    public Quest quest;
    public Area area;
  }
}
