/*
 * Lets Lua write non-public instance fields. GetPrivateField returns null when no such field
 * exists. Each setter boxes its value for FieldInfo.SetValue, which throws if the value does not
 * fit the field's type.
 */
using System;
using System.Reflection;
using XLua;


namespace ImmortalSword.LuaApi
{
    [LuaCallCSharp(GenFlag.No)]
    public static class Reflect
    {
        public static FieldInfo GetPrivateField(Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        }

        public static void SetInt32Field(object obj, FieldInfo field, int value)
        {
            field.SetValue(obj, value);
        }

        public static void SetInt16Field(object obj, FieldInfo field, short value)
        {
            field.SetValue(obj, value);
        }

        public static void SetFloatField(object obj, FieldInfo field, float value)
        {
            field.SetValue(obj, value);
        }

        public static void SetDoubleField(object obj, FieldInfo field, double value)
        {
            field.SetValue(obj, value);
        }
    }
}
