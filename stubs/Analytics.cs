// Stand-in for the analytics plug-ins (Google Analytics through EasyAnalytics, and Flurry): they keep what they were sent.
using System.Collections.Generic;
using UnityEngine;

public class EasyAnalytics
{
    public static EasyAnalytics Instance = new EasyAnalytics();
    /// <summary>One line per call, in order.</summary>
    public List<string> sent = new List<string>();

    public void trackerWithTrackingId(string id, bool debug) { sent.Add("tracker " + id); }
    public void setStartSession(bool start) { sent.Add("session " + start); }
    public void sendView(string view) { sent.Add("view " + view); }

    public void sendEventWith(string category, string action, string label, long value)
    {
        sent.Add("event " + category + "," + action + "," + label + "," + value);
    }

    public void sendEventWith(string category, string action, string label, long value, bool flag)
    {
        sendEventWith(category, action, label, value);
    }
}

public class Flurry : MonoBehaviour
{
    Dictionary<string, string> data = new Dictionary<string, string>();
    /// <summary>One line per event sent: its name and the data added before it.</summary>
    public List<string> sent = new List<string>();

    public void AddData(string key, string value) { data[key] = value; }

    public void SendData(string eventName)
    {
        string line = eventName;
        foreach (KeyValuePair<string, string> kv in data) line += " " + kv.Key + "=" + kv.Value;
        sent.Add(line);
        data.Clear();
    }
}
