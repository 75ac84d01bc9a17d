using XLua;

namespace ImmortalSword.XLua.Interface
{
    /// <summary>
    /// The app's calls into Lua: implemented by the generated bridge over the table
    /// CSharpProxy.MainProxy.
    /// </summary>
    [CSharpCallLua]
    public interface IMainProxy
    {
        void OnApplicationPause(bool focus);
    }
}
