// Stand-in for Prime31's GoogleSkuInfo: a product as the store lists it (this store holds no prices: 0).
public class GoogleSkuInfo
{
	public string productId { get; private set; }
	public string price { get; private set; }
	public long priceAmountMicros { get; private set; }
	public string priceCurrencyCode { get; private set; }

	internal GoogleSkuInfo(string productId)
	{
		this.productId = productId;
		price = "";
		priceAmountMicros = 0;
		priceCurrencyCode = "";
	}

	public override string ToString()
	{
		return string.Format("<GoogleSkuInfo> productId: {0}", productId);
	}
}
