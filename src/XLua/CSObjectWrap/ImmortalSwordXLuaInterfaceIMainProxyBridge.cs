/*
 * Implements the main proxy interface by calling the Lua function OnApplicationPause on one
 * referenced table, using the same error-handler, lookup, self-argument and stack-restore routine
 * as the battle bridge.
 */
#pragma warning disable CS0108, CS1591

using System;
using XLua;
using XLua.LuaDLL;


namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;
    using LuaDLL = XLua.LuaDLL.Lua;
    public class ImmortalSwordXLuaInterfaceIMainProxyBridge : LuaBase, ImmortalSword.XLua.Interface.IMainProxy
    {
        public static LuaBase __Create(int reference, LuaEnv luaenv)
        {
            return new ImmortalSwordXLuaInterfaceIMainProxyBridge(reference, luaenv);
        }

        public ImmortalSwordXLuaInterfaceIMainProxyBridge(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        void ImmortalSword.XLua.Interface.IMainProxy.OnApplicationPause (bool focus)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            // The key must match the Lua function name exactly; a missing or non-function field
            // throws.
            LuaDLL.xlua_pushasciistring(L, "OnApplicationPause");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnApplicationPause");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            // The parameter named focus arrives in Lua as a boolean, placed after self.
            LuaDLL.lua_pushboolean(L, focus);
            
            // 2 arguments: self plus the boolean; no results are kept.
            if (LuaDLL.lua_pcall(L, 2, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
    }
}
