/*
 * One enemy slot in a wave: its priority, the monster, the monster's drop and its list of AI
 * strategies.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class QuestMonster : BaseEntity {
    public int priority;

    // 出現するモンスター
    public UserMonster monster;

    // モンスタードロップ
    public QuestMonsterDrop drop;

    // AI戦略
    public List<QuestMonsterStrategy> strategies;
  }
}
