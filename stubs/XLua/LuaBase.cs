// Stands in for xLua's LuaBase, LuaTable and LuaException. A LuaBase holds a registry reference into
// its LuaEnv, released when the object is collected. Leaves out Dispose, LuaFunction, table iteration
// (ForEach, Keys), Length, SetMetaTable, Cast and the other LuaTable overloads src/ does not call.
using System;
using KeraLua;

namespace XLua
{
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    public abstract class LuaBase
    {
        protected int luaReference;
        protected LuaEnv luaEnv;

        protected LuaBase(int reference, LuaEnv luaenv)
        {
            luaReference = reference;
            luaEnv = luaenv;
        }

        ~LuaBase()
        {
            // Finalizers run on another thread: the reference is released by the env later.
            luaEnv.ReleaseLater(luaReference);
        }

        internal void Push(KeraLua.Lua s)
        {
            s.RawGetInteger(LuaRegistry.Index, luaReference);
        }
    }

    public class LuaTable : LuaBase
    {
        public LuaTable(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        public TValue Get<TValue>(string key)
        {
            Get(key, out TValue value);
            return value;
        }

        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            value = (TValue)luaEnv.CallHelper(LuaDLL.Lua.GetTableKey, typeof(TValue), this, key);
        }

        // Follows a dotted path through nested tables; nil anywhere on the way gives default.
        public T GetInPath<T>(string path)
        {
            return (T)luaEnv.CallHelper(LuaEnv.GetInPathKey, typeof(T), this, path);
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            luaEnv.CallHelper(LuaEnv.SetKey, typeof(void), this, key, value);
        }
    }
}
