// Stand-in for GameAnalytics' Unity SDK (GA.API.Design, Business and Error; GA_Error): records each
// event it is given, in order, in GA.Events, and prints it.
using System.Collections.Generic;
using UnityEngine;

public static class GA
{
    public static readonly List<GA_Event> Events = new List<GA_Event>();
    public static readonly GA_API API = new GA_API();

    internal static void Record(GA_Event e)
    {
        Events.Add(e);
        Debug.Log("GameAnalytics: " + e);
    }
}

public sealed class GA_Event
{
    public readonly string Category;
    public readonly string EventId;
    public readonly object[] Values;

    internal GA_Event(string category, string eventId, params object[] values) { Category = category; EventId = eventId; Values = values; }

    public override string ToString() { return Category + " " + EventId + (Values.Length == 0 ? "" : " " + string.Join(" ", Values)); }
}

public class GA_API
{
    public readonly GA_Design Design = new GA_Design();
    public readonly GA_Business Business = new GA_Business();
    public readonly GA_Error Error = new GA_Error();
}

public class GA_Design
{
    public void NewEvent(string eventName) { GA.Record(new GA_Event("Design", eventName)); }
    public void NewEvent(string eventName, float eventValue) { GA.Record(new GA_Event("Design", eventName, eventValue)); }
}

public class GA_Business
{
    public void NewEvent(string eventName, string currency, int amount) { GA.Record(new GA_Event("Business", eventName, currency, amount)); }
}

public class GA_Error
{
    public enum SeverityType { critical, error, warning, info, debug }

    public void NewEvent(SeverityType severity, string message) { GA.Record(new GA_Event("Error", message, severity)); }
}
