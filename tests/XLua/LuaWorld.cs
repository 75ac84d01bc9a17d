using AssetBundles;
using UnityEngine;
using Xunit;

namespace Tests.XLua
{
    /// <summary>
    /// A world whose Lua main has run, as after the launch: the "lua" bundle is loaded and
    /// resident, then XLuaManager.OnInit.
    /// </summary>
    public abstract class LuaWorld : World
    {
        protected LuaWorld()
        {
            var manager = AssetBundleManager.Instance;
            manager.SetAssetBundleResident(XLuaManager.Instance.AssetbundleName, true);
            var loader = manager.LoadAssetBundleAsync(XLuaManager.Instance.AssetbundleName);
            Assert.True(Host.RunUntil(() => !loader.keepWaiting, 10));
            loader.Dispose();
            XLuaManager.Instance.OnInit();
        }

        protected static T Lua<T>(string path)
        {
            return XLuaManager.Instance.GetLuaEnv().Global.GetInPath<T>(path);
        }

        protected static void DoLua(string chunk)
        {
            XLuaManager.Instance.GetLuaEnv().DoString(chunk);
        }
    }
}
