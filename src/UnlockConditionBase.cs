/*
 * Serializable base class for one unlock condition, with an id and an achievement id. The locked
 * state lives only in memory: Init reads it from the save, and SetUnlocked clears it and saves it
 * unless RequiresSave returns false. The condition can be paired with at most one ItemBase, and it
 * passes on that item's unlock text, icon and acknowledgement point. With no item it returns empty
 * strings and TOTAL instead. Subclasses override EvaluateInitialIsUnlocked to report a condition
 * already met by saved progress.
 */
using UnityEngine;

[System.Serializable]
public class UnlockConditionBase
{
    protected const int UNLOCKED_INDICATOR = -1;

    [SerializeField]
    private string m_id;

    [SerializeField]
    private string m_googleAchievementId;

    [System.NonSerialized]
    private ItemBase m_item = null;

    [SerializeField]
    protected string m_instructions = "instructions";

    /// <summary>
    /// Not serialized, so every load starts locked until Init runs.
    /// </summary>
    [System.NonSerialized]
    protected bool m_locked = true;

    public string GetAchievementId()
    {
        return m_googleAchievementId;
    }

    public bool HasItem
    {
        get
        {
            return m_item != null;
        }
    }

    public ItemBase Item
    {
        get
        {
            return m_item;
        }
    }

    public void RegisterItem(ItemBase item)
    {
        // The first registration wins; any later one only logs an error and keeps the original
        // item.
        if (m_item == null)
        {
            m_item = item;
        }
        else
        {
            Debug.LogError("Trying to register item " + item.Id + " to Unlock " + this.Id + ": Is already registered to item " + m_item.Id);
        }
    }
    public string UnlockText
    {
        get
        {
            if (m_item != null)
            {
                return m_item.UnlockText;
            }
            return string.Empty;
        }
    }

    public string UnlockIcon
    {
        get
        {
            if (m_item != null)
            {
                return m_item.UnlockIcon;
            }
            return string.Empty;
        }
    }

    public virtual string Instructions
    {
        get
        {
            // m_instructions is a string-table key, looked up on every read.
            return DriftGame.Instance.StringTable.GetValue(m_instructions);
        }
    }

    public UnlockAcknowledgementPoint AcknowlegePoint
    {
        get
        {
            if (m_item != null)
            {
                return m_item.AcknowlegePoint;
            }
            return UnlockAcknowledgementPoint.TOTAL;
        }
    }

    public string Id
    {
        get
        {
            return m_id;
        }
    }

    /// <summary>
    /// Returns true only when the save has no unlock but the subclass finds the condition met. In
    /// that case m_locked stays true, because this method does not unlock. An unlock already in the
    /// save returns false.
    /// </summary>
    public virtual bool Init()
    {
        if (GameSave.GetUnlocked(Id) != 0)
        {
            m_locked = false;
        }
        else
        {
            return EvaluateInitialIsUnlocked();
        }
        return false;
    }

    //after everythign has loaded check if we are supposed to be unlocked
    protected virtual bool EvaluateInitialIsUnlocked()
    {
        return false;
    }

    protected virtual bool RequiresSave()
    {
        return true;
    }

    public bool IsLocked()
    {
        return m_locked;
    }

    /// <summary>
    /// Clears the lock before saving, so IsLocked is false even when RequiresSave returns false.
    /// </summary>
    internal virtual void SetUnlocked()
    {
        m_locked = false;

        if( RequiresSave() )
        {
            GameSave.SetUnlocked(Id, 1.0f);
        }

        Debug.Log("Yeay! Unlocked " + Id);
    }
}
