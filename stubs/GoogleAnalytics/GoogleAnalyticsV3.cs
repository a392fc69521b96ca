// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV3), an analytics service: hits are printed.
using System;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void LogEvent(string _sCategory, string _sAction, string _sLabel, long _lValue)
    {
        Console.WriteLine("Analytics event " + _sCategory + " / " + _sAction + " / " + _sLabel + " / " + _lValue);
    }

    public void DispatchHits()
    {
        Console.WriteLine("Analytics dispatch");
    }
}
