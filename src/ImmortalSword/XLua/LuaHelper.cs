/*
 * Wraps global reads and script execution on the shared Lua environment so failures are logged
 * with a stack trace instead of thrown. On failure, reads return default(T): null for reference
 * types and zero for numbers.
 */
using System;
using XLua;
using UnityEngine;

namespace ImmortalSword.XLua
{
    public static class LuaHelper
    {
        /// <summary>
        /// Fetched on every access rather than stored, so each call uses whatever environment
        /// XLuaManager currently holds.
        /// </summary>
        private static LuaEnv Lua => XLuaManager.Instance.GetLuaEnv();

        /// <summary>
        /// 在Lua中取数据
        /// </summary>
        public static T Get<T>(string script)
        {
            try
            {
                // Takes one global key only; for nested tables use GetInPath.
                return Lua.Global.Get<T>(script);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
                return default(T);
            }
        }


        public static T GetInPath<T>(string script)
        {
            try
            {
                // Walks a dotted path such as "CSharpProxy.MainProxy" one table at a time from the
                // globals.
                return Lua.Global.GetInPath<T>(script);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
                return default(T);
            }
        }

        public static void DoString(string script)
        {
            try
            {
                // Script errors are logged and swallowed, so callers cannot tell whether the
                // script ran.
                Lua.DoString(script);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            }
        }
    }
}
