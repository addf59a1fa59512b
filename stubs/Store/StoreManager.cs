// Stand-in for the app-store billing plug-in behind DriftGame.StoreManager. No store is reachable
// here: it is never ready, has no prices and nothing is paid for. Only a test's own call to
// TestCompletePurchase plays a completed purchase.
using System.Collections.Generic;
using UnityEngine;

public class StoreManager
{
    public delegate void PurchaseEvent(string productId);

    /// <summary>
    /// Raised when the store reports a product as paid for.
    /// </summary>
    public event PurchaseEvent OnPurchaseCompleted;

    private HashSet<string> m_purchased = new HashSet<string>();

    public bool IsReady()
    {
        return false;
    }

    /// <summary>
    /// Null: the store has no prices while it is not ready.
    /// </summary>
    public string GetProductPriceById(string productId)
    {
        return null;
    }

    public bool IsPurchased(string productId)
    {
        return m_purchased.Contains(productId);
    }

    /// <summary>
    /// The purchase cannot go through, so nothing is bought and no event is raised.
    /// </summary>
    public void Purchase(string productId)
    {
        Debug.Log("Store not ready: " + productId + " was not purchased");
    }

    /// <summary>
    /// For tests only: plays the store's answer for a completed purchase.
    /// </summary>
    public void TestCompletePurchase(string productId)
    {
        m_purchased.Add(productId);
        if (OnPurchaseCompleted != null)
        {
            OnPurchaseCompleted(productId);
        }
    }
}
