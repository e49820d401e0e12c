// Stand-in for Google in-app billing: a product as the store lists it.
public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string description;
	public string price;
}
