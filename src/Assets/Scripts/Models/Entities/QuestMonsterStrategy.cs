/*
 * One AI behaviour rule for an enemy: an HP threshold, rotation order, weight, action kind and
 * skill number. The kind string is parsed to ActionKind on demand.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.ComponentModel;

  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils;
  using Selririx.Moefan.Utils.Attributes;
  using Selririx.Moefan.Utils.Extensions;

  [EntityCoder, EnumString(typeof(ActionKind))]
  public class QuestMonsterStrategy : BaseEntity {
    public enum ActionKind {
      Attack,
      Skill
    }

    // HPしきい値（0-100）
    public int threshold;

    // 同じ戦略が複数存在する場合にそれらを順番に実行するのに使う値
    public int rotationOrder;

    // 選択確率に使う重み
    public int weight;

    // 行動タイプ
    public string kind;

    // 行動タイプがskillのときに使用するスキルの番号
    public int value;

    // 警告を発動するならtrue
    public bool isWarning;

    /// <summary>
    /// Parses kind through Enum&lt;ActionKind&gt;.ParseOption; a string that cannot be parsed
    /// throws InvalidEnumArgumentException, whose message includes the raw kind.
    /// </summary>
    public ActionKind GetKind()
    {
      Option<ActionKind> kindResult = Enum<ActionKind>.ParseOption(this.kind, true);
      if (kindResult.IsDefined()) {
        return kindResult.Get();
      } else {
        throw new InvalidEnumArgumentException("kind is {0}".Formats(this.kind));
      }
    }
  }
}
