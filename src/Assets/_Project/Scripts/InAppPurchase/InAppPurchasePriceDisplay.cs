/*
 * Waits until the purchase client connects, then writes Product's price with the locale currency
 * symbol and two decimals. It then disables itself, so the text is written once.
 */
using UnityEngine;

public class InAppPurchasePriceDisplay : MonoBehaviour
{
    public tk2dTextMesh displayText;
    public string Product = string.Empty;

    void Update()
    {
        if (UM_InAppPurchaseManager.Client.IsConnected)
        {
            displayText.text = string.Format("{0}{1:0.00}", PreciseLocale.GetCurrencySymbol(), UM_InAppPurchaseManager.GetProductById(Product).ActualPriceValue); 
            this.enabled = false;
            
        }
    }

}
