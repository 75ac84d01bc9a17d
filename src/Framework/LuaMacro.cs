/// <summary>
/// Build switches and server addresses shared with Lua, taken from the client settings.
/// </summary>
public static class LuaMacro
{
    public static bool Debug => ClientSetting.Instance.GetBoolValue("Debug");

    public static string ServerUrl => ClientSetting.Instance.GetStringValue("ServerUrl");

    public static string RealNameUrl => ClientSetting.Instance.GetStringValue("RealNameUrl");
}
