/*
 * Serializable inspector entry linking an event category and event ID to an ad network.
 */
using UnityEngine;

[System.Serializable]
public class GA_CustomAdTrigger {
	[SerializeField]
	public GA_AdSupport.GAEventCat eventCat;
	[SerializeField]
	public GA_AdSupport.GAAdNetwork AdNetwork;
	[SerializeField]
	public string eventID = string.Empty;

	public GA_CustomAdTrigger() {}
}
