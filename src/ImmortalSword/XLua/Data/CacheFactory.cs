/*
 * Builds uint-keyed data caches whose fetch function is a Lua function found by dotted path under
 * CSharpProxy.DataProxy. It also reads the SystemConfig table from a Lua global.
 */
using SelmeTix.Algorithm;

namespace ImmortalSword.XLua.Data
{
    public static class CacheFactory
    {
        private static Cache<T> CreateCache<T>(string script)
        {
            // If the path does not resolve, GetInPath logs the error and returns null, and that
            // null is what the cache receives as its fetch delegate.
            return new Cache<T>(LuaHelper.GetInPath<FetchData<uint, T>>(script));
        }

        public static Cache<string> CreateAssetPathCache()
        {
            return CreateCache<string>("");
        }

        public static Cache<string> CreateSoundCache()
        {
            return CreateCache<string>("CSharpProxy.DataProxy.GetSound");
        }

        public static Cache<string> CreateEffectCache()
        {
            return CreateCache<string>("CSharpProxy.DataProxy.GetEffect");
        }

        public static Cache<UnitData> CreateMonsterCache()
        {
            return CreateCache<UnitData>("CSharpProxy.DataProxy.GetMonster");
        }

        public static Cache<SkillData> CreateSkillCache()
        {
            return CreateCache<SkillData>("CSharpProxy.DataProxy.GetSkill");

        }

        public static SystemConfig CreateSystemConfig()
        {
            // Uses Get with a single global name rather than a dotted path, so this looks only at
            // the top level of the Lua globals.
            return LuaHelper.Get<SystemConfig>("SystemConfig");
        }
    }
}
