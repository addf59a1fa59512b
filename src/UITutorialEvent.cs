/*
 * Wraps one saved tutorial flag named by m_tutEventId. TestEvent fires OnSeen if the flag is
 * saved. Otherwise it fires OnNotSeen and, by default, saves the flag, so the next test reports it
 * as seen.
 */
using UnityEngine;

public class UITutorialEvent : MonoBehaviour
{
    public delegate void UIEvent();
    public event UIEvent OnSeen;
    public event UIEvent OnNotSeen;

    [SerializeField]
    private string m_tutEventId;

    [SerializeField]
    private bool m_registerEventOnTest = true;

    public bool IsRegistered
    {
        get
        {
            return GameSave.IsTutorialEventRegistered(m_tutEventId);
        }
    }

    public bool IsUnRegistered
    {
        get
        {
            return ! GameSave.IsTutorialEventRegistered(m_tutEventId);
        }
    }
    public void RegisterEvent()
    {
        GameSave.RegisterTutorialEvent(m_tutEventId);
        // Only this one tutorial id also reports the tutorialComplete unlock.
        if(m_tutEventId == "introSequence")
        {
            DriftGame.Instance.ItemManager.Unlocks.ReportUnlock("tutorialComplete");
        }
    }
    
    public void TestEvent()
    {
        if (GameSave.IsTutorialEventRegistered(m_tutEventId))
        {
            if (OnSeen != null)
                OnSeen();
        }
        else
        {
            if (OnNotSeen != null)
                OnNotSeen();

            // The flag is saved after the OnNotSeen handlers run, so they still see IsRegistered
            // as false.
            if( m_registerEventOnTest )
                RegisterEvent();
        }
    }
}
