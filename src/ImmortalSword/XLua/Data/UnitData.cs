/*
 * A monster row returned by the Lua GetMonster fetch. Its fields map by name to Lua table keys.
 */
using XLua;

namespace ImmortalSword.XLua.Data
{
    [GCOptimize]
    [LuaCallCSharp(GenFlag.No)]
    public class UnitData
    {
        public uint id;
        public int buff_show;
        public int type;
        public int size;
        public string icon;
        public string icon2;
        public uint skill;
        public string type_word;
    }
}
