using UnityEngine;

/// <summary>
/// A select-screen button for one item. Buying a locked item goes through the store.
/// </summary>
public class UIItemSelectBase : MonoBehaviour
{
	[SerializeField] private ItemBase m_item;

	public ItemBase Item
	{
		get { return m_item; }
	}

	public void PurchaseUnlock()
	{
		DriftGame.Instance.StoreManager.Purchase(m_item.PurchaseUnlockProductId);
	}
}
