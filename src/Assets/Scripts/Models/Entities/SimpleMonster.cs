/*
 * Compact monster record with the same category, element and image id lookups as Monster.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class SimpleMonster : BaseEntity {
    public long id;
    public string name;
    public string category;
    public int subCategory;
    public int rarity;
    public string element;
    public long baseMonsterId;

    public Monster.Category GetCategory () {
      return Monster.GetCategory (this.category);
    }

    public Element GetElement () {
      return Elements.GetElement (this.element);
    }

    public long GetImageId () {
      if (this.baseMonsterId == 0)
        return this.id;

      return this.baseMonsterId;
    }

    /// <summary>
    /// Unlike Monster, there is no separate battle image id here, so the monster's own id is always
    /// returned.
    /// </summary>
    public long GetBattleImageId () {
      return this.id;
    }
  }
}
