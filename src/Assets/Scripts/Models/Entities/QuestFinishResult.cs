/*
 * Outcome of a finished quest: the rewards gained, before and after snapshots of the user,
 * monsters and quest, and any newly opened content. OpenedArea wraps the nullable openedArea as an
 * Option.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils;
  using Selririx.Moefan.Utils.Attributes;
  using Selririx.Moefan.Utils.Extensions;

  [EntityCoder]
  public class QuestFinishResult : BaseEntity {
    public int gotUserExp;
    public int gotMonsterExp;
    public int gotGold;
    public int gotDatePoint;
    public GotGachaTicket gotGachaTicket;

    public User beforeUser;
    public User afterUser;

    public List<UserMonster> beforeUserMonsters;
    public List<UserMonster> afterUserMonsters;

    public List<GotUserMonster> treasureUserMonsters;

    public UserQuestHelper helperUser;

    public Area openedArea;
    public List<Quest> openedQuests;
    public Quest beforeQuest;
    public Quest afterQuest;

    public List<GotUserMonster> missionUserMonsters;

    public List<UserAreaKey> afterUserAreaKeys;

    public Option<Area> OpenedArea {
      get {
        if (this.openedArea == null) return new None<Area>();
        return new Some<Area>(this.openedArea);
      }
    }

    /// <summary>
    /// Collects the ids of missions that were incomplete in beforeQuest, then keeps the afterQuest
    /// missions with those ids that are now complete. For example, if B and C were open before and
    /// only B is done afterwards, the result is [B]. Both quests must be non-null.
    /// </summary>
    public List<QuestMission> JustCompletedMissions {
      get {
        var incompleteIds = this.beforeQuest.missions.FilterNot(m => m.isCompleted).Map(m => m.id.Wrap());
        var justCompletedMissions = this.afterQuest.missions.Filter(m => incompleteIds.Contains(m.id)).Filter(m => m.isCompleted);
        return justCompletedMissions;
      }
    }
  }
}
