/*
 * Store purchase record: product and transaction ids, a base64 receipt, counts, a state string, a
 * currency and a price.
 */
namespace Selririx.Moefan.Models.Entities {
  public class PaymentTransaction {
    public string productIdentifier;
    public string transactionIdentifier;
    public string base64EncodedTransactionReceipt;
    public int quantity;
    public int downloads;
    public string transactionState;

    public string currencyCode;
    public double price;
  }
}
