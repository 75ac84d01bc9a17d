using UnityEngine;

/// <summary>
/// The project's log entry points; they write through Unity's Debug log.
/// </summary>
public static class Logger
{
    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void LogError(string msg)
    {
        Debug.LogError(msg);
    }
}
