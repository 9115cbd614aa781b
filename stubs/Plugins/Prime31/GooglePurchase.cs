// Stand-in for Prime31's GooglePurchase: one purchase the billing service has made (its order, payload and the JSON the server verifies).
public class GooglePurchase
{
	public string productId { get; private set; }
	public string orderId { get; private set; }
	public string developerPayload { get; private set; }
	public string originalJson { get; private set; }
	public string signature { get; private set; }

	internal GooglePurchase(string productId, string orderId, string developerPayload)
	{
		this.productId = productId;
		this.orderId = orderId;
		this.developerPayload = developerPayload;
		originalJson = Newtonsoft.Json.JsonConvert.SerializeObject(new {
			orderId = orderId,
			productId = productId,
			developerPayload = developerPayload,
			purchaseState = 0
		});
		// このストアは署名しない
		signature = "";
	}

	public override string ToString()
	{
		return string.Format("<GooglePurchase> productId: {0}, orderId: {1}", productId, orderId);
	}
}
