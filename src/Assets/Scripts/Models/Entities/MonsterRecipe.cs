/*
 * Evolution recipe from a source monster id to a target Monster, which needs up to five material
 * monsters and a gold amount. Optional slots 2 to 5 are exposed as Option values, and
 * MaterialMonsterList flattens the present materials into one cached list.
 */
namespace Selririx.Moefan.Models.Entities {
  using System.Collections.Generic;
  using Selririx.Moefan.Utils;

  public class MonsterRecipe {
    public long id;

    public long fromMonsterId;

    public Monster toMonster;
    public MaterialMonster materialMonster1;
    public MaterialMonster materialMonster2;
    public MaterialMonster materialMonster3;
    public MaterialMonster materialMonster4;
    public MaterialMonster materialMonster5;
    public long gold;

    /// <summary>
    /// Cache for MaterialMonsterList; it stays null until the first read.
    /// </summary>
    private List<MaterialMonster> _materialMonsterList;

    public Option<MaterialMonster> MaterialMonster2 {
      get {
        if (this.materialMonster2 == null)
          return new None<MaterialMonster> ();
        return new Some<MaterialMonster> (this.materialMonster2);
      }
    }

    public Option<MaterialMonster> MaterialMonster3 {
      get {
        if (this.materialMonster3 == null)
          return new None<MaterialMonster> ();
        return new Some<MaterialMonster> (this.materialMonster3);
      }
    }

    public Option<MaterialMonster> MaterialMonster4 {
      get {
        if (this.materialMonster4 == null)
          return new None<MaterialMonster> ();
        return new Some<MaterialMonster> (this.materialMonster4);
      }
    }

    public Option<MaterialMonster> MaterialMonster5 {
      get {
        if (this.materialMonster5 == null)
          return new None<MaterialMonster> ();
        return new Some<MaterialMonster> (this.materialMonster5);
      }
    }

    /// <summary>
    /// Slot 1 is always added, even when null, while slots 2 to 5 are added only when set, so slots
    /// 1, 2 and 4 give [1, 2, 4]. The list is built once and then reused, so later changes to the
    /// slot fields are not reflected.
    /// </summary>
    public List<MaterialMonster> MaterialMonsterList {
      get {
        if (this._materialMonsterList == null) {
          var list = new List<MaterialMonster> ();
          list.Add (this.materialMonster1);
          this.MaterialMonster2.Each ((v) => list.Add (v));
          this.MaterialMonster3.Each ((v) => list.Add (v));
          this.MaterialMonster4.Each ((v) => list.Add (v));
          this.MaterialMonster5.Each ((v) => list.Add (v));

          this._materialMonsterList = list;
        }

        return this._materialMonsterList;
      }
    }
  }
}
