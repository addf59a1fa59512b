/*
 * Builds a purchase event as a hashtable and queues it under GA_Purchase. It holds the event id,
 * currency, amount and level, with the amount stored as a string. It then fires the ad hook for
 * business events with the same event name.
 */
using UnityEngine;
using System.Collections;

public class GA_Business {

	public GA_Business () {}
	
	public void NewEvent(string eventName, string currency, int amount) {
		CreateNewEvent(eventName, currency, amount);
    }

    private void CreateNewEvent(string eventName, string currency, int amount) {
		System.Collections.Hashtable hashtable = new System.Collections.Hashtable();
		hashtable.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.EventID], eventName);
		hashtable.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Currency], currency);
		hashtable.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Amount], amount.ToString());
		
        // A non-empty CustomArea overrides the name of the currently loaded scene.
        hashtable.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Level], GA.SettingsGA.CustomArea.Equals(string.Empty) ? Application.loadedLevelName : GA.SettingsGA.CustomArea);


		GA_Queue.AddItem(hashtable, GA_Submit.CategoryType.GA_Purchase, false);
		
		GA_AdSupport.ShowAdStatic(GA_AdSupport.GAEventType.Custom, GA_AdSupport.GAEventCat.Business, eventName);
    }	
}
