// Stand-in for the in-app billing service. There is no store here: every purchase answers unpaid.
// Only a test's own call to ReportPaidPurchase raises OnBuyIAP.
using System;
using UnityEngine;

public class IAPManager {

    static IAPManager instance;

    public static IAPManager Instance => instance ?? (instance = new IAPManager());

    public static bool IsNull => instance == null;

    public event Action<string> OnBuyIAP;

    public void BuyProductID(string productId) {
        Debug.Log("IAPManager: no store here, " + productId + " is not paid");
    }

    public void RestorePurchases() {
        Debug.Log("IAPManager: no store here, nothing to restore");
    }

    /// <summary>For tests only: the store reports a paid purchase.</summary>
    public void ReportPaidPurchase(string productId) {
        OnBuyIAP?.Invoke(productId);
    }
}
