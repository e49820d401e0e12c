/// <summary>
/// Base store kit that platform stores extend.
/// </summary>
public class NStoreKit
{
	/// <summary>
	/// Null until SetStore is called.
	/// </summary>
	protected NMenuStore mMenuStore;
	private bool mInitialized;
	
	public NStoreKit()
	{
		mInitialized = false;
	}
	
	/// <summary>
	/// True if the store kit has been initialized.
	/// </summary>
	public bool Initialized
	{
		get { return mInitialized; }
	}
	
	/// <summary>
	/// Set the NMenuStore.
	/// </summary>
	public void SetStore(NMenuStore store)
	{
		mMenuStore = store;
	}

	/// <summary>
	/// Initialize the store.
	/// </summary>
    public virtual void Initialize()
    {
		// Subclasses that override Initialize or Shutdown need to call the base method, or
		// Initialized stops tracking their state.
		mInitialized = true;
    }
	
	/// <summary>
	/// Shutdown the store.
	/// </summary>
	public virtual void Shutdown()
	{
		mInitialized = false;
	}
	
	/// <summary>
	/// Gets the inventory from the store.
	/// </summary>
	public virtual void QueryInventory()
	{
	}
	
	/// <summary>
	/// Returns true if the player is allowed to make purchases.
	/// </summary>
	public virtual bool CanMakePayments()
	{
		// A store that doesn't override this always permits purchases.
		return true;
	}
    /// <summary>
    /// True if the store database ready to purchase items.
    /// </summary>
    public virtual bool IsStoreReady()
    {
        // The base reports ready even before Initialize runs.
        return true;
    }

	/// <summary>
	/// Requests the products status for this user.
	/// </summary>
	public virtual void RequestProducts()
	{
	}
    
	/// <summary>
	/// Make a purchase request for this product for this user.
	/// </summary>
	public virtual void PurchaseProduct(string productID, int num)
	{
  	}

	/// <summary>
	/// Make a request to restore purchases for this user.
	/// </summary>
	public virtual void RestorePurchases()
	{
	}
}
