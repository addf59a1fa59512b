/*
 * Fills the cost label with the store's price for a fixed product id, or with the
 * m_textStoreOffline text when there is no price.
 */
using UnityEngine;

public class UISupportUs : MonoBehaviour
{
    public dfLabel m_cost;

    public string m_textStoreOffline = "STR_PLEASE_CONNECT";

    public void OnShow()
    {
        if (m_cost)
        {
            string _price = null;
            if(DriftGame.Instance.StoreManager.IsReady() && Application.internetReachability != NetworkReachability.NotReachable)
            {
                _price = DriftGame.Instance.StoreManager.GetProductPriceById("com.torlavan.checkpoint.noads");
            }

            // A null price from the lookup also falls back to the offline text.
            if(_price == null)
            {
                _price = m_textStoreOffline;
            }

            m_cost.Text = _price;
        }
    }

}
