/*
 * Quest definition holding ids, level, priority, name and questPoint, plus the lists of waves and
 * missions that make it up.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class Quest : BaseEntity {
    public long id;
    public long areaId;
    public int level;

    public int priority;

    public string name;

    public int questPoint;

    public List<QuestWave> waves;
    public List<QuestMission> missions;
  }
}
