/*
 * One enemy wave with a priority and up to three fixed monster slots.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class QuestWave : BaseEntity {
    public int priority;
    public int monsterCount;
    public QuestMonster appearMonster1;
    public QuestMonster appearMonster2;
    public QuestMonster appearMonster3;

    /// <summary>
    /// Returns a new list of the non-null slots in order 1, 2, 3. monsterCount is not consulted, so
    /// a wave with only slots 1 and 3 set gives two entries.
    /// </summary>
    public List<QuestMonster> GetAppearMonsters () {
      List<QuestMonster> list = new List<QuestMonster> ();

      if (this.appearMonster1 != null) list.Add(this.appearMonster1);
      if (this.appearMonster2 != null) list.Add(this.appearMonster2);
      if (this.appearMonster3 != null) list.Add(this.appearMonster3);

      return list;
    }
  }
}
