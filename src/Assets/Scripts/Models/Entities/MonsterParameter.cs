/*
 * Growth table for one rarity and category: exp and gold figures plus level rows, looked up by
 * level number or by exp.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using Selririx.Moefan.Utils;
  using UnityEngine;

  public class MonsterParameter {
    public int rarity;
    public string category;
    public int subCategory;
    public long baseGrownExp;
    public long enhancementGold;
    public int baseGold;
    public List<MonsterLevel> levels;

    /// <summary>
    /// Starts at 1, so an empty levels list reports a max level of 1.
    /// </summary>
    public int GetMaxLevel () {
      int max = 1;
      foreach (var l in this.levels) {
        max = Mathf.Max (max, l.level);
      }
      return max;
    }

    public Monster.Category GetCategory () {
      return Monster.GetCategory (this.category);
    }

    public Option<MonsterLevel> GetLevelByLevel (int level) {
      var l = this.levels.Find (a => a.level == level);

      if (l == null) {
        return new None<MonsterLevel> ();
      } else {
        return new Some<MonsterLevel> (l);
      }
    }

    /// <summary>
    /// Returns the row with the highest exp not above the given exp, starting from levels[0]. An
    /// empty list therefore throws. With rows at 0, 100 and 250, an exp of 180 gives the 100 row.
    /// </summary>
    public MonsterLevel GetLevelByExp (long exp) {
      MonsterLevel result = this.levels[0];

      foreach (var l in this.levels) {
        if (l.exp <= exp && result.exp < l.exp) {
          result = l;
        }
      }

      return result;
    }
  }
}
