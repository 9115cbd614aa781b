/*
 * Field-only bundle of quest map data: areas, quests, cleared quests, area keys, unlocked areas
 * and category messages.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Common;
  using System.Collections.Generic;

  public class QuestResult {
    public List<Area> areas;
    public List<Quest> quests;
    public List<ClearedQuest> clearedQuests;
    public List<UserAreaKey> userAreaKeys;
    public List<UserUnlockArea> userUnlockAreas;
    public List<AreaCategoryMessage> categoryMessages;
  }
}
