/*
 * Panel that explains how to unlock an item. ShowInstructions remembers the item button, fills the
 * child labels found by the two names with the item's display name and unlock instructions,
 * chooses which purchase button to offer, and shows the panel. PurchaseUnlock forwards to the
 * remembered item. HideInstructions only raises HideEvent, and any hiding is left to the
 * listeners.
 */
using UnityEngine;

[RequireComponent(typeof(dfControl))]
public class UIUnlockInstructions : MonoBehaviour {

    private dfControl m_control;

    /// <summary>
    /// Names of child objects that are searched for at any depth below this transform.
    /// </summary>
    private const string CONTROL_UNLOCK_INST = "howToUnlock";

    private const string CONTROL_UNLOCK_NAME = "unlockName";

    [SerializeField]
    private dfControl m_buyCarButton;

    [SerializeField]
    private dfControl m_supportUsButton;

    private UIItemSelectBase m_currentItem;

    public delegate void UIEvent();
    public event UIEvent HideEvent;
    // Use this for initialization
    void Start()
    {
        m_control = gameObject.GetComponentSafe<dfControl>();
    }
	
    // Update is called once per frame
    void Update () {
	
    }

    public void PurchaseUnlock()
    {
        // Does nothing until ShowInstructions has supplied an item.
        if (m_currentItem)
        {
            m_currentItem.PurchaseUnlock();
        }
    }

    public void ShowInstructions(UIItemSelectBase itemButton)
    {
        m_currentItem = itemButton;
        Transform _child = transform.FindChildRecursive(CONTROL_UNLOCK_NAME);
        if (_child != null)
        {
            dfLabel _label = _child.GetComponent<dfLabel>();
            if (_label != null)
            {
                _label.Text = itemButton.Item.DisplayName;
            }
        }

        // Checked in order: a protostar car offers only the support button, a social car offers
        // neither, and any other item offers only the buy button.
        if( itemButton.Item.IsProtostarCar )
        {
            m_buyCarButton.Hide();
            m_supportUsButton.Show();
        }
        else if( itemButton.Item.IsSocialCar )
        {
            m_buyCarButton.Hide();
            m_supportUsButton.Hide();
        }
        else
        {
            m_buyCarButton.Show();
            m_supportUsButton.Hide();
        }


        _child = transform.FindChildRecursive(CONTROL_UNLOCK_INST);
        if (_child != null)
        {
            dfLabel _label = _child.GetComponent<dfLabel>();
            if (_label != null)
            {
                _label.Text = itemButton.Item.UnlockInstructions;
            }
        }

        m_control.Show();
    }

    public void HideInstructions()
    {
        if (HideEvent != null)
            HideEvent();
    }
}
