using System;
using System.Collections.Generic;

/// <summary>
/// The event bus between Lua and C#: C# listens by event name, Lua broadcasts through CS.
/// </summary>
public static class XLuaMessenger
{
    private static readonly Dictionary<string, Delegate> _listeners = new Dictionary<string, Delegate>();

    public static void AddListener(string eventName, Delegate handler)
    {
        _listeners.TryGetValue(eventName, out var current);
        _listeners[eventName] = Delegate.Combine(current, handler);
    }

    public static void RemoveListener(string eventName, Delegate handler)
    {
        if (_listeners.TryGetValue(eventName, out var current))
        {
            _listeners[eventName] = Delegate.Remove(current, handler);
        }
    }

    public static void Broadcast(string eventName, params object[] args)
    {
        if (_listeners.TryGetValue(eventName, out var handlers) && handlers != null)
        {
            // Lua numbers arrive as long or double: each takes the type of the listeners' parameter.
            var parameters = handlers.Method.GetParameters();
            for (var i = 0; i < args.Length && i < parameters.Length; i++)
            {
                if (args[i] is IConvertible && parameters[i].ParameterType.IsPrimitive)
                {
                    args[i] = Convert.ChangeType(args[i], parameters[i].ParameterType);
                }
            }

            handlers.DynamicInvoke(args);
        }
    }
}
