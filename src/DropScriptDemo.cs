/*
 * Lets a dropdown choose which server the Lua side talks to by writing SystemConfig.isOpenPM and
 * SystemConfig.SeverUrl in the shared Lua environment.
 */
using UnityEngine;
using XLua;
using UnityEngine.UI;

public class DropScriptDemo : MonoBehaviour
{
    private LuaEnv luaenv;
    // Use this for initialization
    void Start()
    {
        luaenv = MonoSingleton<XLuaManager>.Instance.GetLuaEnv();

        // Outside the editor the dropdown starts on entry 1, the only choice that sets isOpenPM to
        // 0.
        if (!Application.isEditor)
        {
            dropdown.value = 1;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public Dropdown dropdown;

    /// <summary>
    /// Each value from 0 to 3 sets both fields, and any other value changes nothing. luaenv comes
    /// from Start, so this needs Start to have run.
    /// </summary>
    public void ConsoleResult(int value)
    {
        switch (value)
        {
            case 0://搭web服务器
                luaenv.DoString("SystemConfig.isOpenPM = 1");
                luaenv.DoString("SystemConfig.SeverUrl = 'http://dev-server.example:8031'");
                break;
            case 1://外网包
                luaenv.DoString("SystemConfig.isOpenPM = 0");
                luaenv.DoString("SystemConfig.SeverUrl = 'https://game-server.example'");
                break;
            case 2://外服ceshi00
                luaenv.DoString("SystemConfig.isOpenPM = 1");
                luaenv.DoString("SystemConfig.SeverUrl = 'http://192.168.200.75'");
                break;
            case 3://外服ceshi50
                luaenv.DoString("SystemConfig.isOpenPM = 1");
                luaenv.DoString("SystemConfig.SeverUrl = 'http://192.168.200.79'");
                break;
        }
    }
}
