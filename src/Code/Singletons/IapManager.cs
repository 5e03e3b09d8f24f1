/*
 * Wraps the UM_InAppPurchaseManager client in one eagerly created instance whose constructor
 * subscribes to its connection, purchase and restore events. Connect starts the billing
 * connection. A successful connection or restore then runs CheckPurchases, while a failed
 * connection schedules another Connect 60 seconds later. CheckPurchases grants double coins if
 * that product is owned and not yet given, and consumes any owned BoomBank or coin-pack products.
 * Successful purchases are reported to analytics, and consumable ones are consumed straight away.
 */
using System;
using UnityEngine;

public class IAPManager
{

	/// <summary>
	/// Created when the type initializes, so the event handlers are attached before any caller can
	/// reach Connect through this instance.
	/// </summary>
	public static readonly IAPManager Instance = new IAPManager();



	public const string k_boomBank 	 = "BoomBank";
	public const string k_doubleCoins 	 = "DoubleCoins";		//Changed double coins from a consumable to a non-consumable in order to be able to restore the purchase
	public const string k_purchaseCoins 	   = "TwoThousandCoins";




	private IAPManager()
	{
		UM_InAppPurchaseManager.Client.OnServiceConnected 	  += OnServiceConnected;
	    UM_InAppPurchaseManager.Client.OnPurchaseFinished 	  += OnPurchaseFinished;
	    UM_InAppPurchaseManager.Client.OnRestoreFinished 	  += OnRestoreFinished;

	}



	public bool IsConnected
	{
		get{ return UM_InAppPurchaseManager.Client.IsConnected; }
	}

	public void Connect()
	{
		if(IsConnected) return;

		UM_InAppPurchaseManager.Client.Connect(); 

	}

	public void CheckPurchases()
	{
		if(!IsConnected) return;

		//Check that the player has properly received the add
		UserDetails.Instance.CheckDoubleCoins();


		// Grants only while the flag is off, so running this after every connect or restore does
		// not grant double coins twice.
		if(!UserDetails.DoubleCoins)
		{
			if( UM_InAppPurchaseManager.Client.IsProductPurchased(k_doubleCoins) )
			{
				UserDetails.Instance.GiveDoubleCoins();
			}
		}
		

		if( UM_InAppPurchaseManager.Client.IsProductPurchased(k_boomBank) )
		{
			// An owned consumable is only consumed here so it can be bought again; this method
			// grants nothing for it.
			UM_InAppPurchaseManager.Client.Consume(k_boomBank);
			
		}

		if( UM_InAppPurchaseManager.Client.IsProductPurchased(k_purchaseCoins) )
		{
			UM_InAppPurchaseManager.Client.Consume(k_purchaseCoins);
		}

	}

	public void RestorePurchases()
	{
		if(!IsConnected) return;

		UM_InAppPurchaseManager.Client.RestorePurchases();
	}





	private void OnServiceConnected(UM_BillingConnectionResult result)
	{
		if(result.isSuccess)
		{
			Debug.LogFormat("IAPManager: succesfully connected to billing service. message = '{0}'",result.message);

			CheckPurchases();
		}
		else
		{
			Debug.LogErrorFormat("IAPManager: failed to connect to billing service. message = '{0}'",result.message);

			// Each failed connection schedules a fresh retry, so retries continue every 60 seconds
			// until one succeeds.
			Timer.In(60f,Connect);

		}


	}

	private void OnPurchaseFinished(UM_PurchaseResult result)
	{
		if(result.isSuccess)
		{
			Debug.LogFormat("IAPManager: succesful purchase of product '{0}', TransactionId = '{1}'", result.product.id, result.TransactionId);

			AnalyticsHelper.Instance.Transaction(result.product.id, Convert.ToDecimal(result.product.ActualPriceValue), result.product.CurrencyCode);

			if(result.product.IsConsumable)
			{
	 			UM_InAppPurchaseManager.Client.Consume(result.product);
	 		}

 		}
 		else
		{
			Debug.LogErrorFormat("IAPManager: failed to purchase product '{0}', ResponceCode = '{1}'", result.product.id, result.ResponceCode);
		}
	}

	private void OnRestoreFinished(UM_BaseResult result)
	{
		if(result.IsSucceeded)
		{
			Debug.Log("IAPManager: succesful restore of purchases.");

			CheckPurchases();
		}
		else
		{
			Debug.LogError("IAPManager: failed to restore purchases.");
		}
	}

	
}
