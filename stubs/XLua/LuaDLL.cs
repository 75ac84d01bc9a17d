// Stands in for xLua's LuaDLL.Lua (the C API as P/Invoke): only the functions the generated bridges
// call, each mapped one to one onto KeraLua over the same lua_State. Leaves out everything else.
using System;
using KeraLua;

namespace XLua.LuaDLL
{
    public static class Lua
    {
        // Registry key of the Lua function function(t, k) return t[k] end, set by LuaEnv.
        internal const string GetTableKey = "xlua.gettable";

        private static KeraLua.Lua S(IntPtr L)
        {
            return KeraLua.Lua.FromIntPtr(L);
        }

        // Pushes the error handler held at reference and returns its stack index.
        public static int load_error_func(IntPtr L, int reference)
        {
            KeraLua.Lua s = S(L);
            s.RawGetInteger(LuaRegistry.Index, reference);
            return s.GetTop();
        }

        public static void lua_getref(IntPtr L, int reference)
        {
            S(L).RawGetInteger(LuaRegistry.Index, reference);
        }

        public static void xlua_pushasciistring(IntPtr L, string str)
        {
            S(L).PushString(str);
        }

        // Protected t[k], t at index and k on top: pops k, pushes the value (or the error) and
        // returns the status. Runs a Lua function under pcall, so an error in __index never
        // unwinds through managed frames.
        public static int xlua_pgettable(IntPtr L, int index)
        {
            KeraLua.Lua s = S(L);
            int t = s.AbsIndex(index);
            int k = s.GetTop();
            s.GetField(LuaRegistry.Index, GetTableKey);
            s.PushCopy(t);
            s.PushCopy(k);
            s.Remove(k);
            return (int)s.PCall(2, 1, 0);
        }

        public static bool lua_isfunction(IntPtr L, int index)
        {
            return S(L).IsFunction(index);
        }

        public static void lua_pushvalue(IntPtr L, int index)
        {
            S(L).PushCopy(index);
        }

        public static void lua_remove(IntPtr L, int index)
        {
            S(L).Remove(index);
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            S(L).PushBoolean(value);
        }

        public static void xlua_pushinteger(IntPtr L, int value)
        {
            S(L).PushInteger(value);
        }

        public static void xlua_pushuint(IntPtr L, uint value)
        {
            S(L).PushInteger(value);
        }

        public static void lua_pushnumber(IntPtr L, double value)
        {
            S(L).PushNumber(value);
        }

        public static int lua_pcall(IntPtr L, int nArgs, int nResults, int errFunc)
        {
            return (int)S(L).PCall(nArgs, nResults, errFunc);
        }

        public static void lua_settop(IntPtr L, int top)
        {
            S(L).SetTop(top);
        }
    }
}
