// Stand-in for Google in-app billing: a purchase and its state.
public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased }

	public string productId;
	public GooglePurchaseState purchaseState;

	public override string ToString() { return productId + " (" + purchaseState + ")"; }
}
