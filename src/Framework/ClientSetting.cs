using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// The client's settings, read once from ClientSetting.json in the streaming assets: build id,
/// debug switch and the server addresses.
/// </summary>
public class ClientSetting
{
    private const string FileName = "ClientSetting.json";

    private static ClientSetting _instance;

    private readonly JsonData _values;

    public static ClientSetting Instance => _instance ?? (_instance = new ClientSetting());

    private ClientSetting()
    {
        _values = JsonMapper.ToObject(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, FileName)));
    }

    public int GetIntValue(string key)
    {
        return _values.ContainsKey(key) ? (int)_values[key] : 0;
    }

    public bool GetBoolValue(string key)
    {
        return _values.ContainsKey(key) && (bool)_values[key];
    }

    public string GetStringValue(string key)
    {
        return _values.ContainsKey(key) ? (string)_values[key] : null;
    }
}
