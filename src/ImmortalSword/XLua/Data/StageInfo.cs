/*
 * A stage row from Lua holding its id and a list of random buff ids.
 */
using XLua;

namespace ImmortalSword.XLua.Data
{
    [GCOptimize]
    [LuaCallCSharp(GenFlag.No)]
    public class StageInfo
    {
        public uint id;
        public uint[] random_buff_id;
    }
}
