/*
 * Global tuning values read from the Lua SystemConfig table by CacheFactory.CreateSystemConfig;
 * field names match its keys.
 */
using XLua;

namespace ImmortalSword.XLua.Data
{
    [GCOptimize]
    [LuaCallCSharp(GenFlag.No)]
    public class SystemConfig
    {
        /// <summary>
        /// 连降级时砍掉的级数
        /// </summary>
        public int behead_amount;

        /// <summary>
        /// 使用该技能的点击东西需在墙外的部分
        /// </summary>
        public float behead_param;
    }
}
