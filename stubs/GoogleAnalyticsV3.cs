// Stand-in for Google Analytics: nothing is sent anywhere; each call prints the hit it would send.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void StartSession()
    {
        Debug.Log("GoogleAnalytics: start session");
    }

    public void LogScreen(string title)
    {
        Debug.Log("GoogleAnalytics: screen " + title);
    }

    public void LogEvent(string category, string action, string label, long value)
    {
        Debug.Log("GoogleAnalytics: event " + category + "/" + action + "/" + label + "/" + value);
    }

    public void DispatchHits()
    {
        Debug.Log("GoogleAnalytics: dispatch hits");
    }
}
