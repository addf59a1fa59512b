// Stand-in for the GameAnalytics Unity SDK: ad support. No ad is ever shown; each request is
// recorded in Requests.
using System.Collections.Generic;

public static class GA_AdSupport
{
    public enum GAEventType
    {
        Custom
    }

    public enum GAEventCat
    {
        Business,
        Design
    }

    public enum GAAdNetwork
    {
        Any
    }

    public class AdRequest
    {
        public GAEventType EventType;
        public GAEventCat EventCat;
        public string EventId;
    }

    // Host-facing: every ad request, in order.
    public static List<AdRequest> Requests = new List<AdRequest>();

    public static void ShowAdStatic(GAEventType eventType, GAEventCat eventCat, string eventId)
    {
        Requests.Add(new AdRequest { EventType = eventType, EventCat = eventCat, EventId = eventId });
    }
}
