// Stand-in for Ultimate Mobile result types (UM_BaseResult, UM_BillingConnectionResult, UM_PurchaseResult, UM_InAppProduct).
public class UM_BaseResult
{
	protected bool _isSucceeded;

	public UM_BaseResult(bool isSucceeded)
	{
		_isSucceeded = isSucceeded;
	}

	public bool IsSucceeded
	{
		get { return _isSucceeded; }
	}
}

public class UM_BillingConnectionResult
{
	public bool isSuccess;
	public string message;
}

public class UM_PurchaseResult
{
	public bool isSuccess;
	public UM_InAppProduct product;
	public int ResponceCode;

	public string TransactionId { get; set; }
}

public class UM_InAppProduct
{
	public string id;

	public float ActualPriceValue { get; set; }
	public string CurrencyCode { get; set; }
	public bool IsConsumable { get; set; }

	public UM_InAppProduct(string id, float price, string currencyCode, bool isConsumable)
	{
		this.id = id;
		ActualPriceValue = price;
		CurrencyCode = currencyCode;
		IsConsumable = isConsumable;
	}
}
