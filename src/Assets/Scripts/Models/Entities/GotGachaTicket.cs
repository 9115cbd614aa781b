/*
 * Field-only entity holding a gacha ticket id, name, ownedAmount and gotAmount, with no methods of
 * its own.
 */
namespace Selririx.Moefan.Models.Entities {
  using Selririx.Moefan.Common;
  using Selririx.Moefan.Utils.Attributes;
  
  [EntityCoder]
  public class GotGachaTicket : BaseEntity {
    public int id;
    public string name;
    public int ownedAmount;
    public int gotAmount;
  }
}
