/*
 * Collects timestamps with Record. Print adds one more stamp, logs the tag and the milliseconds
 * between each pair of neighbouring stamps, and then clears the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public static class TimeDebug
{
    static List<DateTime> TimeCosts=new List<DateTime>();
    public static void Clear()
    {
        TimeCosts.Clear();
    }
    public static void Record()
    {
        TimeCosts.Add(DateTime.Now);
    }
    public static void Print(string tag)
    {
        Record();
        Debug.Log(tag);
        // With no earlier Record the list holds only one stamp, so only the tag is logged.
        DateTime PreTime = TimeCosts[0];
        int Count = TimeCosts.Count;
        for (int i = 1; i < Count; i++)
        {
            TimeSpan timeSpan = TimeCosts[i] - PreTime;
            Debug.Log($"{i} : {timeSpan.TotalMilliseconds}");
            PreTime = TimeCosts[i];
        }

        Clear();
    }
}
