// Stands in for xLua's code-generation attributes (GenAttributes). They are plain markers here:
// nothing is generated from them. Leaves out the attribute arguments and enum members src/ never uses.
using System;

namespace XLua
{
    public enum GenFlag
    {
        No = 0
    }

    public enum HotfixFlag
    {
        Stateless = 0
    }

    public class LuaCallCSharpAttribute : Attribute
    {
        public LuaCallCSharpAttribute(GenFlag flag = GenFlag.No)
        {
        }
    }

    public class CSharpCallLuaAttribute : Attribute
    {
    }

    public class HotfixAttribute : Attribute
    {
        public HotfixAttribute(HotfixFlag flag = HotfixFlag.Stateless)
        {
        }
    }

    public class GCOptimizeAttribute : Attribute
    {
    }

    public class BlackListAttribute : Attribute
    {
    }
}
