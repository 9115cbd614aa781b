/*
 * Purchasable item listing with a product id, text fields, an integer price and a coin count.
 */
namespace Selririx.Moefan.Models.Entities {
  public class PaymentItem {
    public string productId;
    public string name;
    public string description;
    public int price;
    public int coin;
  }
}
