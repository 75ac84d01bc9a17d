// Stands in for xLua's ObjectTranslator: the conversions between C# and Lua values of one LuaEnv, as
// far as the code asks for them. int, uint, byte[] (as a string) and LuaBase references are pushed as
// plain Lua values; anything else goes through NLua (nil and strings as Lua values, C# objects as its
// userdata; what NLua hands Lua itself passes through Strings).
// Lua to C#: int, uint, float, string, byte[] from a string, bool, arrays, classes filled field by
// field, interfaces through their generated bridge, delegates (results map to the return value, then
// to out/ref parameters), NLua's objects, and any value as object (a table as LuaTable). Other targets
// get their default.
// Leaves out xLua's generated pushers other than PushUnityEngineVector3, other number types, enums,
// nullables, number/string coercion, List/Dictionary targets, callable tables as delegates and
// LuaFunction.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using KeraLua;
using UnityEngine;

namespace XLua
{
    public class ObjectTranslator
    {
        private static readonly Dictionary<Type, MethodInfo> _bridgeCreators = new Dictionary<Type, MethodInfo>();
        private static readonly FieldInfo _lastCall = typeof(NLua.Lua).Assembly.GetType("NLua.Method.LuaMethodWrapper")
            .GetField("_lastCalledMethod", BindingFlags.NonPublic | BindingFlags.Instance);
        private readonly Dictionary<(object, EventInfo, IntPtr), Delegate> _handlers = new Dictionary<(object, EventInfo, IntPtr), Delegate>();
        private readonly LuaEnv _env;
        private readonly NLua.Lua _lua;

        internal ObjectTranslator(LuaEnv env, NLua.Lua lua)
        {
            _env = env;
            _lua = lua;
        }

        // The bridges call it with the env's main state.
        public void PushUnityEngineVector3(IntPtr L, Vector3 v)
        {
            _lua.Push(v);
        }

        // Pushes onto the env's main state.
        internal void Push(object o)
        {
            KeraLua.Lua s = _lua.State;
            switch (o)
            {
                case LuaBase luaBase:
                    luaBase.Push(s);
                    break;
                case int i:
                    s.PushInteger(i);
                    break;
                case uint u:
                    s.PushInteger(u);
                    break;
                case byte[] bytes:
                    s.PushBuffer(bytes);
                    break;
                default:
                    _lua.Push(o);
                    break;
            }
        }

        internal object ToObject(int index, Type type)
        {
            KeraLua.Lua s = _lua.State;
            index = s.AbsIndex(index);
            bool any = type == typeof(object);
            switch (s.Type(index))
            {
                case LuaType.Nil:
                case LuaType.None:
                    return Default(type);
                case LuaType.Boolean:
                    return any || type == typeof(bool) ? s.ToBoolean(index) : Default(type);
                case LuaType.Number:
                    if (any)
                    {
                        return s.IsInteger(index) ? (object)s.ToInteger(index) : s.ToNumber(index);
                    }
                    return ToNumber(s, index, type) ?? Default(type);
                case LuaType.String:
                    return any || type == typeof(string) ? s.ToString(index, false)
                        : type == typeof(byte[]) ? s.ToBuffer(index, false) : Default(type);
                case LuaType.Table:
                    return FromTable(s, index, type);
                case LuaType.Function:
                    return typeof(Delegate).IsAssignableFrom(type) ? CreateDelegate(s, index, type) : Default(type);
                default:
                    // Userdata: NLua's C# object.
                    object o = Get(s, index);
                    return type.IsInstanceOfType(o) ? o : Default(type);
            }
        }

        // xLua hands Lua a byte[] as a string: NLua's byte[] userdata among the arguments become
        // strings. A C function, called from the env's state or one of its coroutines.
        internal int Strings(IntPtr state)
        {
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(state);
            for (int i = 1; i <= s.GetTop(); i++)
            {
                if (s.Type(i) == LuaType.UserData && Get(s, i) is byte[] bytes)
                {
                    s.PushBuffer(bytes);
                    s.Replace(i);
                }
            }
            return s.GetTop();
        }

        // xLua converts each call's arguments anew (nil for a delegate is null); NLua reuses the
        // conversions of a single-overload method's last call: the method (arg 1) forgets them.
        internal int Fresh(IntPtr state)
        {
            if (Get(KeraLua.Lua.FromIntPtr(state), 1) is Delegate method && _lastCall.DeclaringType.IsInstanceOfType(method.Target))
            {
                _lastCall.SetValue(method.Target, Activator.CreateInstance(_lastCall.FieldType));
            }
            return 0;
        }

        // xLua's events, obj:Name(op, fn) and Class.Name(op, fn), called as (owner, name, op, fn): '+'
        // adds a delegate calling fn, '-' removes the one '+' added for that fn.
        internal int Subscribe(IntPtr state)
        {
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(state);
            object owner = Get(s, 1);
            object target = owner is NLua.ProxyType ? null : owner;
            EventInfo info = (owner is NLua.ProxyType proxy ? proxy.UnderlyingSystemType : owner.GetType()).GetEvent(s.ToString(2, false));
            var key = (target, info, s.ToPointer(4));
            if (s.ToString(3, false) == "+")
            {
                Delegate added = _handlers[key] = CreateDelegate(s, 4, info.EventHandlerType);
                info.AddEventHandler(target, added);
            }
            else if (_handlers.Remove(key, out Delegate removed))
            {
                info.RemoveEventHandler(target, removed);
            }
            return 0;
        }

        // The value at index of s (the env's state or a coroutine of it) as NLua reads it.
        private object Get(KeraLua.Lua s, int index)
        {
            s.PushCopy(index);
            s.XMove(_lua.State, 1);
            return _lua.Pop();
        }

        private static object Default(Type type)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        // C# casts: a float is truncated for integral targets, out-of-range integers wrap.
        private static object ToNumber(KeraLua.Lua s, int index, Type target)
        {
            double d = s.ToNumber(index);
            long l = s.IsInteger(index) ? s.ToInteger(index) : (long)d;
            switch (Type.GetTypeCode(target))
            {
                case TypeCode.Int32: return (int)l;
                case TypeCode.UInt32: return (uint)l;
                case TypeCode.Single: return (float)d;
                default: return null;
            }
        }

        private object FromTable(KeraLua.Lua s, int index, Type target)
        {
            if (target == typeof(object))
            {
                return new LuaTable(Ref(s, index), _env);
            }
            if (target.IsArray)
            {
                Type element = target.GetElementType();
                Array array = Array.CreateInstance(element, s.RawLen(index));
                for (int i = 0; i < array.Length; i++)
                {
                    s.RawGetInteger(index, i + 1);
                    array.SetValue(ToObject(-1, element), i);
                    s.Pop(1);
                }
                return array;
            }
            if (target.IsInterface)
            {
                MethodInfo create = BridgeCreator(target);
                return create.Invoke(null, new object[] { Ref(s, index), _env });
            }
            // A class: each public field from the key of the same name; missing keys
            // keep the field's default.
            object o = Activator.CreateInstance(target);
            foreach (FieldInfo field in target.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                int top = s.GetTop();
                s.PushString(field.Name);
                if (LuaDLL.Lua.xlua_pgettable(s.Handle, index) != 0)
                {
                    _env.ThrowExceptionFromError(top);
                }
                if (!s.IsNil(-1))
                {
                    field.SetValue(o, ToObject(-1, field.FieldType));
                }
                s.SetTop(top);
            }
            return o;
        }

        // The generated bridge XLua.CSObjectWrap.<full name without dots>Bridge, its __Create.
        private static MethodInfo BridgeCreator(Type type)
        {
            lock (_bridgeCreators)
            {
                if (!_bridgeCreators.TryGetValue(type, out MethodInfo create))
                {
                    string name = "XLua.CSObjectWrap." + type.FullName.Replace(".", "").Replace("+", "") + "Bridge";
                    create = LuaEnv.ResolveType(name)?.GetMethod("__Create", BindingFlags.Public | BindingFlags.Static);
                    if (create == null)
                    {
                        throw new LuaException("no bridge " + name + " for interface " + type.FullName);
                    }
                    _bridgeCreators[type] = create;
                }
                return create;
            }
        }

        // A delegate calling the Lua function: its args go to Lua (out parameters are not sent);
        // the Lua results fill the return value first, then the out/ref parameters in order.
        private Delegate CreateDelegate(KeraLua.Lua s, int index, Type type)
        {
            MethodInfo invoke = type.GetMethod("Invoke");
            bool returns = invoke.ReturnType != typeof(void);
            List<Type> results = new List<Type>();
            if (returns)
            {
                results.Add(invoke.ReturnType);
            }
            List<ParameterExpression> parameters = new List<ParameterExpression>();
            List<ParameterExpression> outs = new List<ParameterExpression>();
            List<Expression> args = new List<Expression>();
            foreach (ParameterInfo info in invoke.GetParameters())
            {
                ParameterExpression p = Expression.Parameter(info.ParameterType, info.Name);
                parameters.Add(p);
                if (!info.IsOut)
                {
                    args.Add(Expression.Convert(p, typeof(object)));
                }
                if (p.IsByRef && !info.IsIn)
                {
                    outs.Add(p);
                    results.Add(p.Type);
                }
            }
            LuaCall call = new LuaCall(_env, Ref(s, index), results.ToArray());
            ParameterExpression values = Expression.Variable(typeof(object[]), "values");
            List<Expression> body = new List<Expression>
            {
                Expression.Assign(values, Expression.Call(Expression.Constant(call), typeof(LuaCall).GetMethod("Invoke"),
                    Expression.NewArrayInit(typeof(object), args)))
            };
            int next = returns ? 1 : 0;
            foreach (ParameterExpression p in outs)
            {
                body.Add(Expression.Assign(p, Expression.Convert(Expression.ArrayIndex(values, Expression.Constant(next++)), p.Type)));
            }
            if (returns)
            {
                body.Add(Expression.Convert(Expression.ArrayIndex(values, Expression.Constant(0)), invoke.ReturnType));
            }
            return Expression.Lambda(type, Expression.Block(invoke.ReturnType, new[] { values }, body), parameters).Compile();
        }

        private static int Ref(KeraLua.Lua s, int index)
        {
            s.PushCopy(index);
            return s.Ref(LuaRegistry.Index);
        }
    }

    // A Lua function held by a registry reference, called from C# with the results as types.
    internal sealed class LuaCall
    {
        private readonly LuaEnv _env;
        private readonly int _reference;
        private readonly Type[] _results;

        public LuaCall(LuaEnv env, int reference, Type[] results)
        {
            _env = env;
            _reference = reference;
            _results = results;
        }

        ~LuaCall()
        {
            _env.ReleaseLater(_reference);
        }

        public object[] Invoke(object[] args)
        {
            int errFunc = _env.BeginCall();
            _env.State.RawGetInteger(LuaRegistry.Index, _reference);
            foreach (object arg in args)
            {
                _env.translator.Push(arg);
            }
            return _env.Call(errFunc, args.Length, _results);
        }
    }
}
