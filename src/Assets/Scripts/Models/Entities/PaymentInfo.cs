/*
 * Price record for a store product: its id, currency code and numeric price.
 */
namespace Selririx.Moefan.Models.Entities {
  public class PaymentInfo {
    public string productId;
    public string currencyCode;
    public double price;
  }
}
