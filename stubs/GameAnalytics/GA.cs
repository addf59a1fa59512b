// Stand-in for the GameAnalytics Unity SDK (old GA_* SDK): the static GA entry point, its
// settings and the design-event API. Compiled into the game's assembly beside the SDK files the
// repo holds (src/GA_*.cs), whose GA_Business is used as-is.
using System.Collections;
using UnityEngine;

public static class GA
{
    public static GA_Settings SettingsGA = new GA_Settings();
    public static GA_API API = new GA_API();
}

public class GA_Settings
{
    // Largest archive file, in bytes, that GA_Archive will write.
    public long ArchiveMaxFileSize = 2000;
    // Area sent with events; empty means the loaded level name.
    public string CustomArea = "";
}

public class GA_API
{
    public GA_Design Design = new GA_Design();
    public GA_Business Business = new GA_Business();
}

public class GA_Design
{
    public void NewEvent(string eventName, float value)
    {
        Hashtable parameters = new Hashtable();
        parameters.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.EventID], eventName);
        parameters.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Value], value);
        parameters.Add(GA_ServerFieldTypes.Fields[GA_ServerFieldTypes.FieldType.Level],
            string.IsNullOrEmpty(GA.SettingsGA.CustomArea) ? Application.loadedLevelName : GA.SettingsGA.CustomArea);

        GA_Queue.AddItem(parameters, GA_Submit.CategoryType.GA_Event, false);

        GA_AdSupport.ShowAdStatic(GA_AdSupport.GAEventType.Custom, GA_AdSupport.GAEventCat.Design, eventName);
    }
}
