using AssetBundles;
using UnityEngine;
using XLua;

/// <summary>
/// Owns the one Lua environment. Scripts are read from the "lua" bundle, a module "a.b" from
/// "a/b.lua"; the bundle must be loaded before OnInit runs the Lua main.
/// </summary>
public class XLuaManager : MonoSingleton<XLuaManager>
{
    private const string LuaBundleName = "lua";

    private LuaEnv _luaEnv;

    public string AssetbundleName => LuaBundleName;

    protected override void Init()
    {
        _luaEnv = new LuaEnv();
        _luaEnv.AddLoader(CustomLoader);
    }

    public LuaEnv GetLuaEnv()
    {
        return _luaEnv;
    }

    public void OnInit()
    {
        _luaEnv.DoString("require 'main'");
    }

    private static byte[] CustomLoader(ref string filepath)
    {
        var bundle = AssetBundleManager.Instance.GetAssetBundle(LuaBundleName);
        var script = bundle != null ? bundle.LoadAsset<TextAsset>(filepath.Replace('.', '/') + ".lua") : null;
        return script != null ? script.bytes : null;
    }
}
