using System;
using System.Collections.Generic;

/// <summary>
/// The C# message bus: listeners by message name. Its listeners belong to a scene, so MessengerHelper clears
/// them after every scene load.
/// </summary>
public static class Messenger
{
    public static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void Cleanup()
    {
        eventTable.Clear();
    }
}
