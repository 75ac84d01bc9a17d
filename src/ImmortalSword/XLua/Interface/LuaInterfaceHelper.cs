
/*
 * Exposes Lua tables under CSharpProxy as C# proxy interfaces for the battle and main flows. A
 * failed lookup is logged by LuaHelper and comes back as null.
 */
namespace ImmortalSword.XLua.Interface
{
    public static class LuaInterfaceHelper
    {
        private static readonly global::XLua.LuaEnv Lua;

        static LuaInterfaceHelper()
        {
            // Runs once, the first time the class is touched, which makes XLuaManager hand out its
            // environment at that point.
            Lua = XLuaManager.Instance.GetLuaEnv();
        }

        public static IBattleProxy GetBattleProxy()
        {
            return LuaHelper.GetInPath<IBattleProxy>("CSharpProxy.BattleProxy");
        }

        public static IMainProxy GetMainProxy()
        {
            return LuaHelper.GetInPath<IMainProxy>("CSharpProxy.MainProxy");
        }
    }
}
