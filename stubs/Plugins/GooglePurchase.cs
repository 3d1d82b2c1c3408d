// Stand-in for the outside Google Play billing plugin: a purchase the user owns.
public class GooglePurchase
{
	public string productId;
}
