// Stand-in for Ultimate Mobile billing (UM_InAppPurchaseManager, UM_InAppClient): connects, knows the game's products and prices, and every purchase answers unpaid unless a test pays for it.
using System;
using System.Collections.Generic;

public interface UM_InAppClient
{
	event Action<UM_BillingConnectionResult> OnServiceConnected;
	event Action<UM_PurchaseResult> OnPurchaseFinished;
	event Action<UM_BaseResult> OnRestoreFinished;

	bool IsConnected { get; }

	void Connect();
	void Purchase(string productId);
	void Consume(string productId);
	void Consume(UM_InAppProduct product);
	bool IsProductPurchased(string productId);
	void RestorePurchases();
}

public static class UM_InAppPurchaseManager
{
	// Test-only: the next purchase is paid (then the flag clears). Nothing in the game or host sets it.
	public static bool TestPayNextPurchase;

	private static readonly UM_StandInBillingClient _client = new UM_StandInBillingClient();

	public static UM_InAppClient Client
	{
		get { return _client; }
	}

	public static UM_InAppProduct GetProductById(string id)
	{
		return _client.FindProduct(id);
	}

	// Host/test side: disconnect and forget purchases (between tests). Listeners stay: the game's IAPManager
	// subscribes once per process.
	public static void Reset()
	{
		TestPayNextPurchase = false;
		_client.ResetState();
	}
}

internal class UM_StandInBillingClient : UM_InAppClient
{
	private readonly List<UM_InAppProduct> _products = new List<UM_InAppProduct>
	{
		new UM_InAppProduct("TwoThousandCoins", 2.99f, "USD", true),
		new UM_InAppProduct("BoomBank", 4.99f, "USD", true),
		new UM_InAppProduct("DoubleCoins", 1.99f, "USD", false),
	};
	private readonly HashSet<string> _purchased = new HashSet<string>();
	private int _transactions;

	public event Action<UM_BillingConnectionResult> OnServiceConnected;
	public event Action<UM_PurchaseResult> OnPurchaseFinished;
	public event Action<UM_BaseResult> OnRestoreFinished;

	public bool IsConnected { get; private set; }

	public UM_InAppProduct FindProduct(string id)
	{
		return _products.Find(p => p.id == id);
	}

	public void ResetState()
	{
		IsConnected = false;
		_purchased.Clear();
	}

	public void Connect()
	{
		IsConnected = true;
		if (OnServiceConnected != null)
			OnServiceConnected(new UM_BillingConnectionResult { isSuccess = true, message = "Connected to the stand-in store" });
	}

	public void Purchase(string productId)
	{
		UM_InAppProduct product = FindProduct(productId) ?? new UM_InAppProduct(productId, 0f, "USD", true);
		UM_PurchaseResult result = new UM_PurchaseResult { product = product };
		if (IsConnected && UM_InAppPurchaseManager.TestPayNextPurchase && FindProduct(productId) != null)
		{
			UM_InAppPurchaseManager.TestPayNextPurchase = false;
			_purchased.Add(productId);
			_transactions++;
			result.isSuccess = true;
			result.ResponceCode = 0;
			result.TransactionId = "TEST." + _transactions;
			Console.WriteLine("Billing: purchase " + productId + " paid (test)");
		}
		else
		{
			result.isSuccess = false;
			result.ResponceCode = 1;
			result.TransactionId = string.Empty;
			Console.WriteLine("Billing: purchase " + productId + " not paid");
		}
		if (OnPurchaseFinished != null)
			OnPurchaseFinished(result);
	}

	public void Consume(string productId)
	{
		_purchased.Remove(productId);
	}

	public void Consume(UM_InAppProduct product)
	{
		if (product != null)
			Consume(product.id);
	}

	public bool IsProductPurchased(string productId)
	{
		return _purchased.Contains(productId);
	}

	public void RestorePurchases()
	{
		Console.WriteLine("Billing: restore purchases, nothing to restore");
		if (OnRestoreFinished != null)
			OnRestoreFinished(new UM_BaseResult(true));
	}
}
