/*
 * Base for unlockable items. It holds serialized unlock key, text, icon, purchase ids and flags,
 * and passes every unlock query to the game's UnlockManager using m_unlock as the key. InitItem
 * registers the item and builds the localised default unlock text, so UnlockText has no fallback
 * until it has run.
 */
using System;
using UnityEngine;
using AssemblyCSharp;

public enum UnlockAcknowledgementPoint
{
	NONE,
	CHALLENGE_SELECT,
	GARAGE,
	MODE_SELECT,
	ARENA_SELECT,
	// Points below Unique are shared by many items; values are saved as ints, so add new ones last.
	Unique,
	TOTAL
}

public abstract class ItemBase : MonoBehaviour
{
	private const string STR_DEFAULT_UNLOCK_TEXT = "STR_UNLOCK_DEFAULT";

	[SerializeField]
	protected string m_unlock;

	[SerializeField]
	string m_unlockText;

	[SerializeField]
	string m_unlockIcon = string.Empty;

	[SerializeField]
	protected string m_purchaseUnlockProductId;
	
	[SerializeField]
	protected string m_purchaseUnlockProductGoogleId;
	
	[SerializeField]
	protected string m_displayName;

	[SerializeField]
	private bool m_isProtostarCar;

	[NonSerialized]
	private string m_unlockTextLocalised;

	[SerializeField]
	private bool m_isSocialCar;
	

	public abstract UnlockAcknowledgementPoint AcknowlegePoint{get;}
	
	/// <summary>
	/// The Google product id wins when set; otherwise the other product id is returned.
	/// </summary>
	public string PurchaseUnlockProductId {
		get {
			if(string.IsNullOrEmpty(m_purchaseUnlockProductGoogleId) == false) {
				return m_purchaseUnlockProductGoogleId;
			}
			return m_purchaseUnlockProductId;
		}
	}

	public bool IsProtostarCar {
		get {
			return m_isProtostarCar;
		}
	}

	public bool IsSocialCar {
		get {
			return m_isSocialCar;
		}
	}

	

	public string DisplayName {
		get {
			return m_displayName;
		}
	}
	
	/// <summary>
	/// The GameObject name serves as the id, and EventBase also uses it as the high-score key.
	/// </summary>
	public string Id {
		get {
			return name;
		}
	}

	public string UnlockText {
		get {
			// Explicit text wins. The fallback is the text InitItem built, which stays null if
			// InitItem never ran or no default string exists.
			if(string.IsNullOrEmpty(m_unlockText) == false) {
				return m_unlockText;
			}
			else {
				return m_unlockTextLocalised;
			}
		}
	}

	public string UnlockIcon {
		get {
			return m_unlockIcon;
		}
	}


	public string UnlockInstructions {
		get {
			// Only null is checked here, so an empty key is still sent to the unlock manager.
			if(m_unlock != null) {
				return DriftGame.Instance.ItemManager.Unlocks.GetUnlockInstructions(m_unlock);
			}
			return string.Empty;
		}
	}

	public bool IsUnlocked() {
		// Items with no unlock key count as unlocked without asking the manager.
		if(string.IsNullOrEmpty(m_unlock) == true) {
			return true;
		}
		return DriftGame.Instance.ItemManager.Unlocks.IsUnlocked(m_unlock);
	}


	public void AcknowledgeUnlock() {
		DriftGame.Instance.ItemManager.Unlocks.AcknowledgeUnlock(m_unlock);
	}
	
	public bool IsUnacknowledged() {
		return DriftGame.Instance.ItemManager.Unlocks.IsAcknowledgeRequired(m_unlock);
	}

	public void InitItem() {
		// Only items that have an unlock key are registered.
		if(string.IsNullOrEmpty(m_unlock) == false) {
			DriftGame.Instance.ItemManager.Unlocks.RegisterUnlockItem(m_unlock, this);
		}
		if(string.IsNullOrEmpty(m_unlockText) == true) {
			string strDefaultText = DriftGame.Instance.StringTable.GetValue(STR_DEFAULT_UNLOCK_TEXT);
			if(strDefaultText != null && !string.IsNullOrEmpty(DisplayName) ) {
				string localisedName = DriftGame.Instance.StringTable.GetValue(DisplayName);
				// The default template is filled with the localised display name as its first
				// argument.
				m_unlockTextLocalised = string.Format(strDefaultText, localisedName);
			}
		}
	}

}
