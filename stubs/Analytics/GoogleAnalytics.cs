// Stands in for the Google Analytics Unity plugin (its scene component and its hit types): hits are recorded here and logged instead of being sent.
using System.Collections.Generic;
using UnityEngine;

public class GALevel
{
    public string Name;

    public GALevel(string name)
    {
        Name = name;
    }
}

public class GAEvent
{
    public string Category;
    public string Action;
    public string Label;
    public int Value;

    public GAEvent(string category, string action, string label, int value)
    {
        Category = category;
        Action = action;
        Label = label;
        Value = value;
    }
}

public class GoogleAnalytics : MonoBehaviour
{
    public readonly List<object> Hits = new List<object>();

    public int DispatchTime { get; set; }

    public void Add(GALevel level)
    {
        Hits.Add(level);
        Debug.Log("Google Analytics page: " + level.Name);
    }

    public void Add(GAEvent gaEvent)
    {
        Hits.Add(gaEvent);
        Debug.Log("Google Analytics event: " + gaEvent.Category + ":" + gaEvent.Action + ":" + gaEvent.Label + " " + gaEvent.Value);
    }
}
