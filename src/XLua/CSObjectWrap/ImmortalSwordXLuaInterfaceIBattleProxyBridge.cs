/*
 * Implements the battle proxy interface by forwarding every method to the function of the same
 * name on one Lua table, reached through the registry reference kept by LuaBase. Each method runs
 * the same stack routine: push the error handler, push the table and look up the function, put the
 * table under it as the self argument, push the C# arguments in order, call with no results, then
 * cut the stack back to its height on entry. Nothing comes back from Lua. A missing name, a
 * non-function value or an error raised in the Lua code all end in a C# exception. The methods
 * keep no state of their own and can be called in any order; the only shared state is the Lua
 * state inside luaEnv and the table reference.
 */
#pragma warning disable CS0108, CS1591

using System;
using XLua;
using XLua.LuaDLL;


namespace XLua.CSObjectWrap
{
    using Utils = XLua.Utils;
    using LuaDLL = XLua.LuaDLL.Lua;
    /// <summary>
    /// LuaBase supplies luaEnv and luaReference, which every method below reads; the reference is
    /// what ties one instance to one Lua table.
    /// </summary>
    public class ImmortalSwordXLuaInterfaceIBattleProxyBridge : LuaBase, ImmortalSword.XLua.Interface.IBattleProxy
    {
        /// <summary>
        /// Factory with the same parameters as the constructor, so a bridge can be created through
        /// a plain static method without calling new; it does nothing beyond calling the
        /// constructor.
        /// </summary>
        public static LuaBase __Create(int reference, LuaEnv luaenv)
        {
            return new ImmortalSwordXLuaInterfaceIBattleProxyBridge(reference, luaenv);
        }

        /// <summary>
        /// Holds no fields of its own; the base keeps the reference and the environment.
        /// </summary>
        public ImmortalSwordXLuaInterfaceIBattleProxyBridge(int reference, LuaEnv luaenv) : base(reference, luaenv)
        {
        }

        /// <summary>
        /// Calls the Lua method Initial with the table as its only argument. The comments inside
        /// this method trace the stack with a worked example that holds the same way for every
        /// method in this class.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.Initial ()
        {
            
            IntPtr L = luaEnv.L;
            
            // load_error_func pushes the error handler and returns its index, so __StackBegin - 1
            // is the stack height on entry. Every error path passes that height so the stack can
            // be cut back to it. Example: with 3 slots in use on entry, the handler sits at 4 and
            // __StackBegin is 4.
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            // Pushes the Lua table held by luaReference (slot 5 in the example); it serves both
            // for the lookup and, later, as the self argument.
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "Initial");
            // Protected lookup of the key at the top in the table at -2: the key is replaced by
            // the value found. A nonzero result means the lookup itself raised an error, for
            // example from a metamethod, and that becomes a C# exception.
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            // A nil or non-function field is rejected before any call is attempted; the message
            // pushed next becomes the exception text.
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function Initial");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            // Copies the table from slot 5 to the top, giving handler 4, table 5, function 6,
            // table 7.
            LuaDLL.lua_pushvalue(L, -2);
            // Removing the original table at -3 leaves handler 4, function 5, table 6, so the
            // function sits directly under its self argument, as a colon-style Lua method call
            // expects.
            LuaDLL.lua_remove(L, -3);
            
            // One argument (the table as self) and zero results kept; the handler at __StackBegin
            // runs on a runtime error before the nonzero code comes back here.
            if (LuaDLL.lua_pcall(L, 1, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            // Drops everything down to the height on entry (3 in the example); without this, each
            // call would leave the handler slot behind on the stack.
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// Same routine as Initial with the key Release; a table that lacks this function makes the
        /// call throw rather than silently do nothing.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.Release ()
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "Release");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function Release");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            
            if (LuaDLL.lua_pcall(L, 1, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// Looks up OnGameInit by exact, case-sensitive name; renaming the Lua function without
        /// changing this key breaks the call at runtime.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.OnGameInit ()
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnGameInit");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnGameInit");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            
            if (LuaDLL.lua_pcall(L, 1, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            // As in every method, this line runs only when nothing was thrown; the error paths
            // hand __StackBegin - 1 to ThrowExceptionFromError instead.
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// Takes no arguments, so only the table is passed and nargs stays 1.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.OnGameStart ()
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnGameStart");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnGameStart");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            
            if (LuaDLL.lua_pcall(L, 1, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// Same no-argument routine; anything the Lua function returns is discarded because the
        /// result count is 0.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.OnPlayerRoundStart ()
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnPlayerRoundStart");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnPlayerRoundStart");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            
            if (LuaDLL.lua_pcall(L, 1, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// Passes eight integers after self, so the Lua function receives self, nextLn, tailLn,
        /// then col0 through col5, in that order.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.SpawnMonsters (int nextLn, int tailLn, int col0, int col1, int col2, int col3, int col4, int col5)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "SpawnMonsters");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function SpawnMonsters");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            // Arguments are pushed left to right in declaration order; reordering these lines
            // reorders the Lua parameters.
            LuaDLL.xlua_pushinteger(L, nextLn);
            LuaDLL.xlua_pushinteger(L, tailLn);
            LuaDLL.xlua_pushinteger(L, col0);
            LuaDLL.xlua_pushinteger(L, col1);
            LuaDLL.xlua_pushinteger(L, col2);
            LuaDLL.xlua_pushinteger(L, col3);
            LuaDLL.xlua_pushinteger(L, col4);
            LuaDLL.xlua_pushinteger(L, col5);
            
            // nargs is 9: self plus the eight integers. This count must match the values pushed
            // above the function, since pcall finds the function nargs + 1 slots below the top;
            // adding a parameter means raising it too.
            if (LuaDLL.lua_pcall(L, 9, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// Same no-argument routine as Initial for its own key; it shares nothing with
        /// SpawnMonsters beyond the table.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.SkipSpawnMonsters ()
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "SkipSpawnMonsters");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function SkipSpawnMonsters");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            
            if (LuaDLL.lua_pcall(L, 1, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        void ImmortalSword.XLua.Interface.IBattleProxy.OnAlertChanged (bool value)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnAlertChanged");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnAlertChanged");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            // The C# bool arrives in Lua as a boolean, true or false, not as a number.
            LuaDLL.lua_pushboolean(L, value);
            
            // 2 arguments: self plus value.
            if (LuaDLL.lua_pcall(L, 2, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// Forwards four integers after self, so the Lua function sees self, win, normal, elite,
        /// high.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.OnGameOver (int win, int normal, int elite, int high)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnGameOver");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnGameOver");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            LuaDLL.xlua_pushinteger(L, win);
            LuaDLL.xlua_pushinteger(L, normal);
            LuaDLL.xlua_pushinteger(L, elite);
            LuaDLL.xlua_pushinteger(L, high);
            
            // 5 arguments: self and the four integers pushed above.
            if (LuaDLL.lua_pcall(L, 5, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// OnGameRelease and Release are separate Lua functions; each method looks up only its own
        /// key.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.OnGameRelease ()
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnGameRelease");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnGameRelease");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            
            if (LuaDLL.lua_pcall(L, 1, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        void ImmortalSword.XLua.Interface.IBattleProxy.OnHitUnit (int type)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnHitUnit");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnHitUnit");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            // type is pushed with the integer push, so Lua receives a whole number; 2 arguments in
            // total.
            LuaDLL.xlua_pushinteger(L, type);
            
            if (LuaDLL.lua_pcall(L, 2, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        void ImmortalSword.XLua.Interface.IBattleProxy.OnMonsterUpdateHp (int value)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnMonsterUpdateHp");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnMonsterUpdateHp");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            // value is passed through as given; no range or sign check happens on the C# side.
            LuaDLL.xlua_pushinteger(L, value);
            
            if (LuaDLL.lua_pcall(L, 2, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        void ImmortalSword.XLua.Interface.IBattleProxy.OnMonsterDead (uint id, float x, float y, bool playerKill, bool dropRedPacket)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnMonsterDead");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnMonsterDead");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            // id goes through the unsigned push rather than the int one, matching its uint type so
            // its full range is kept.
            LuaDLL.xlua_pushuint(L, id);
            // The float x and y widen to double for lua_pushnumber, so Lua sees plain numbers
            // carrying float precision.
            LuaDLL.lua_pushnumber(L, x);
            LuaDLL.lua_pushnumber(L, y);
            LuaDLL.lua_pushboolean(L, playerKill);
            LuaDLL.lua_pushboolean(L, dropRedPacket);
            
            // 6 arguments: self, id, x, y, playerKill, dropRedPacket.
            if (LuaDLL.lua_pcall(L, 6, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        void ImmortalSword.XLua.Interface.IBattleProxy.OnLegionRetreat (int lines)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnLegionRetreat");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnLegionRetreat");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            // lines is pushed unchanged; pcall gets 2 arguments, self and lines.
            LuaDLL.xlua_pushinteger(L, lines);
            
            if (LuaDLL.lua_pcall(L, 2, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// No-argument call; the table is the only value pushed above the function.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.OnAddSword ()
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnAddSword");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnAddSword");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            
            if (LuaDLL.lua_pcall(L, 1, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// Like OnAddSword, passes only self; each of these hooks fails with an exception if the
        /// Lua table omits it.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.OnSplitSword ()
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnSplitSword");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnSplitSword");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            
            if (LuaDLL.lua_pcall(L, 1, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// No-argument call; a Lua error raised inside OnEmitStart surfaces as the C# exception
        /// from the pcall check below.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.OnEmitStart ()
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnEmitStart");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnEmitStart");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            
            if (LuaDLL.lua_pcall(L, 1, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        void ImmortalSword.XLua.Interface.IBattleProxy.OnRuneCasted (uint id)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnRuneCasted");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnRuneCasted");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            // The uint id uses the same unsigned push as OnMonsterDead, so ids from both calls
            // arrive in the same form.
            LuaDLL.xlua_pushuint(L, id);
            
            if (LuaDLL.lua_pcall(L, 2, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        void ImmortalSword.XLua.Interface.IBattleProxy.OnBuffEnable (int buff, int round, UnityEngine.Vector3 position)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            // The translator is read only in this method because it pushes a struct; the other
            // methods push only primitives and never touch it.
            var translator = luaEnv.translator;
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnBuffEnable");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnBuffEnable");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            LuaDLL.xlua_pushinteger(L, buff);
            LuaDLL.xlua_pushinteger(L, round);
            // Vector3 has no primitive Lua form, so the translator's own push routine places it on
            // the stack; it still counts as one argument.
            translator.PushUnityEngineVector3(L, position);
            
            // 4 arguments: self, buff, round and position.
            if (LuaDLL.lua_pcall(L, 4, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        void ImmortalSword.XLua.Interface.IBattleProxy.OnBuffDisable (int buff)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "OnBuffDisable");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function OnBuffDisable");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            // One int after self, so nargs is 2.
            LuaDLL.xlua_pushinteger(L, buff);
            
            if (LuaDLL.lua_pcall(L, 2, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// Forwards hp to the Lua function AddMaxTotalHp unchanged; this code neither adds nor
        /// checks it.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.AddMaxTotalHp (int hp)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "AddMaxTotalHp");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function AddMaxTotalHp");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            LuaDLL.xlua_pushinteger(L, hp);
            
            if (LuaDLL.lua_pcall(L, 2, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
        /// <summary>
        /// Separate Lua function from AddMaxTotalHp; a negative hp is passed through as is.
        /// </summary>
        void ImmortalSword.XLua.Interface.IBattleProxy.AddTotalHp (int hp)
        {
            
            IntPtr L = luaEnv.L;
            
            int __StackBegin = LuaDLL.load_error_func(L, luaEnv.errorFuncRef);
            LuaDLL.lua_getref(L, luaReference);
            LuaDLL.xlua_pushasciistring(L, "AddTotalHp");
            if (LuaDLL.xlua_pgettable(L, -2) != 0) luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            if (!LuaDLL.lua_isfunction(L, -1))
            {
                LuaDLL.xlua_pushasciistring(L, "no such function AddTotalHp");
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            }
            
            LuaDLL.lua_pushvalue(L, -2);
            LuaDLL.lua_remove(L, -3);
            LuaDLL.xlua_pushinteger(L, hp);
            
            if (LuaDLL.lua_pcall(L, 2, 0, __StackBegin) != 0)
                luaEnv.ThrowExceptionFromError(__StackBegin - 1);
            
            // Cuts back to the height on entry, the same cleanup that ends every method in this
            // class.
            LuaDLL.lua_settop(L, __StackBegin - 1);
        }
        
    }
}
