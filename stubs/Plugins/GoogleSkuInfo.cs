// Stand-in for the outside Google Play billing plugin: a product as the store lists it.
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string price;
	public string description;
}
