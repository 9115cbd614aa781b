/*
 * Mission reward given as an item kind string, an item id and a count.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Utils;
  using Selririx.Moefan.Utils.Attributes;

  [EntityCoder]
  public class QuestMissionReward {
    public string itemKind;
    public long itemId;
    public long itemCount;

    public Item.Kind ItemKind {
      get {
        return Item.GetKind(this.itemKind);
      }
    }

    /// <summary>
    /// None when itemId is 0 or when the kind is anything other than Monster, GachaTicket or
    /// AreaKey; only those three kinds yield Some.
    /// </summary>
    public Option<long> ItemId {
      get {
        if ( this.itemId == 0 ) return new None<long>();
        if ( this.ItemKind == Item.Kind.Monster || this.ItemKind == Item.Kind.GachaTicket || this.ItemKind == Item.Kind.AreaKey ) {
          return new Some<long>(this.itemId);
        } else {
          return new None<long>();
        }
      }
    }
  }
}
