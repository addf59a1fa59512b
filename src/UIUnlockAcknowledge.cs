/*
 * Ties a control to one UnlockAcknowledgementPoint and asks the item manager's unlock tracker
 * whether that point still needs acknowledging. The answer can set the visibility of a child
 * control named "new", set the visibility of this control, or choose between two events. Every
 * query asks the tracker at call time. Acknowledge passes the point to the tracker to mark it
 * acknowledged.
 */
using UnityEngine;

[RequireComponent(typeof(dfControl))]
public class UIUnlockAcknowledge : MonoBehaviour
{
    public delegate void UIEvent();
    public event UIEvent OnAcknowledgeRequired;
    public event UIEvent OnAcknowledgeNotRequired;
    [SerializeField]
    private UnlockAcknowledgementPoint m_acknowledgePoint;
    private dfControl m_control;
    private dfControl m_new;

    void Awake()
    {
        m_control = GetComponent<dfControl>();

        // The "new" child is optional; if it is missing, SetNewVisibility does nothing.
        Transform _child = transform.FindChildRecursive("new");
        if( _child != null )
        {
            m_new = _child.GetComponent<dfControl>();
        }
    }

    public void SetNewVisibility()
    {
        if(m_new != null)
        {
            m_new.IsVisible = DriftGame.Instance.ItemManager.Unlocks.IsAcknowledgeRequired(m_acknowledgePoint);
        }
    }

    public bool IsAcknowledgeRequired
    {
        get
        {
            return DriftGame.Instance.ItemManager.Unlocks.IsAcknowledgeRequired(m_acknowledgePoint);
        }
    }

    /// <summary>
    /// Fires exactly one of the two events, depending on the tracker's current answer.
    /// </summary>
    public void TestAcknowledged()
    {
        if(DriftGame.Instance.ItemManager.Unlocks.IsAcknowledgeRequired(m_acknowledgePoint))
        {
            if( OnAcknowledgeRequired != null )
                OnAcknowledgeRequired();
        }
        else
        {
            if( OnAcknowledgeNotRequired != null )
                OnAcknowledgeNotRequired();
        }
    }

    public void ShowIfRequiresAcknowledge()
    {
        if (m_control)
        {
            m_control.IsVisible = DriftGame.Instance.ItemManager.Unlocks.IsAcknowledgeRequired(m_acknowledgePoint);
        }
    }

    public void Acknowledge()
    {
        DriftGame.Instance.ItemManager.Unlocks.AcknowledgeUnlockPoint(m_acknowledgePoint);
    }
}
