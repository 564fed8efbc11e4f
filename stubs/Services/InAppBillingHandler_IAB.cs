// Stands in for the Google Play in-app billing plug-in: nothing is ever paid, so the purchase check at start finds nothing; only a test's own SetPaid call leaves a paid purchase for it to verify with the server.
public class InAppBillingHandler_IAB : Singleton<InAppBillingHandler_IAB>
{
	public static readonly bool IsUsable = true;

	static string s_PaidProductID;

	// Called by tests only: the store reports productID as paid and not yet delivered.
	public static void SetPaid(string productID)
	{
		s_PaidProductID = productID;
	}

	// The store keeps no session of its own to drop when the title starts again.
	public void Clear()
	{
	}

	// Unpaid: the callback hears false. A paid purchase goes to the server's receipt check, and is delivered only if the server takes it.
	public void TryCheckPurchases(System.Action<bool> callback)
	{
		if (string.IsNullOrEmpty(s_PaidProductID))
		{
			callback(false);
			return;
		}

		WebProtocol_PurchaseCrystal_IAB protocol = (WebProtocol_PurchaseCrystal_IAB)WebClientController.instance.GetProtocol(typeof(WebProtocol_PurchaseCrystal_IAB));
		protocol.orderID = "order." + s_PaidProductID;
		protocol.purchaseToken = "token." + s_PaidProductID;
		protocol.developerPayload = "iab.payload." + s_PaidProductID;
		protocol.Request(delegate(int iErrorCode)
		{
			s_PaidProductID = null;
			callback(true);
		}, delegate(int iErrorCode)
		{
			callback(false);
		});
	}
}
