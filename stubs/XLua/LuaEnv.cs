// Stands in for xLua's LuaEnv, over NLua and KeraLua (a real Lua 5.4): one lua_State per env, shared
// by NLua's object translation (the CS global), the bridges' LuaDLL calls and this stand-in's
// conversions, which also amend NLua's (byte[] as strings, each call's arguments anew, events with '+'
// and '-'). Leaves out DoString's chunk name and env, typeof, print to Debug.Log, Tick/FullGc/Memory,
// hotfix injection, the [CSharpCallLua] registration checks and xLua's refusal to dispose while
// delegates are alive.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using KeraLua;

namespace XLua
{
    public class LuaEnv : IDisposable
    {
        public delegate byte[] CustomLoader(ref string filepath);

        internal const string GetInPathKey = "xlua.getinpath";
        internal const string SetKey = "xlua.settable";

        // CS: namespaces are plain tables resolved lazily; a name that is a loaded type becomes
        // NLua's type proxy (static members with '.', calling it constructs; findType names the
        // assembly, which NLua must load first). The searcher runs the custom loaders for
        // require. NLua's members and method results that are byte[] (its userdata) become strings;
        // a method converts each call's arguments anew (fresh); an event is a function of (owner,)
        // '+' or '-' and a Lua function.
        // Returns the error handler and the protected helpers.
        private const string InitChunk = @"
local findType, findModule, strings, bytes, fresh, subscribe, events = ...
local loadAssembly, importType, loaded = luanet.load_assembly, luanet.import_type, {}
local function space(prefix)
    return setmetatable({}, { __index = function(t, k)
        if type(k) ~= 'string' then return nil end
        local name = prefix and prefix .. '.' .. k or k
        local assembly = findType(name)
        if assembly == nil then return space(name) end
        if not loaded[assembly] then loadAssembly(assembly) loaded[assembly] = true end
        local ty = importType(name)
        rawset(t, k, ty)
        return ty
    end })
end
CS = space(nil)
table.insert(package.searchers, 2, function(name)
    local chunk, extra = findModule(name)
    if chunk == false then error(extra, 0) end
    if chunk == nil then return extra end
    return chunk, extra
end)
local reg = debug.getregistry()
local function member(get)
    return function(o, k)
        local v = get(o, k)
        local meta = type(v) == 'userdata' and getmetatable(v)
        if meta and meta == reg[events] then return function(...) subscribe(o, k, select(-2, ...)) end end
        return meta == reg[bytes] and strings(v) or v
    end
end
reg.luaNet_indexfunction = member(reg.luaNet_indexfunction)
reg.luaNet_class.__index = member(reg.luaNet_class.__index)
local call = reg.luaNet_function.__call
reg.luaNet_function.__call = function(f, ...) fresh(f) return strings(call(f, ...)) end
local function onError(e)
    if type(e) == 'string' then return debug.traceback(e, 2) end
    return e
end
local function getInPath(t, path)
    if path == '' then return nil end
    for k in string.gmatch(path, '[^.]+') do
        local kind = type(t)
        if kind ~= 'table' and kind ~= 'userdata' then return nil end
        t = t[k]
    end
    return t
end
return onError, function(t, k) return t[k] end, getInPath, function(t, k, v) t[k] = v end
";

        public int errorFuncRef;
        public ObjectTranslator translator;
        private NLua.Lua _lua;
        private readonly List<CustomLoader> _loaders = new List<CustomLoader>();
        private readonly ConcurrentQueue<int> _deadRefs = new ConcurrentQueue<int>();
        // Lua holds only native pointers to these callbacks: the fields keep them alive.
        private readonly KeraLua.LuaFunction _findType;
        private readonly KeraLua.LuaFunction _findModule;
        private readonly KeraLua.LuaFunction _strings;
        private readonly KeraLua.LuaFunction _fresh;
        private readonly KeraLua.LuaFunction _subscribe;

        public LuaEnv()
        {
            _lua = new NLua.Lua();
            State = _lua.State;
            State.Encoding = Encoding.UTF8;
            L = State.Handle;
            translator = new ObjectTranslator(this, _lua);
            _findType = FindType;
            _findModule = FindModule;
            _strings = translator.Strings;
            _fresh = translator.Fresh;
            _subscribe = translator.Subscribe;
            if (State.LoadBuffer(Encoding.UTF8.GetBytes(InitChunk), "xlua_init") != LuaStatus.OK)
            {
                throw new LuaException(State.ToString(-1, false));
            }
            State.PushCFunction(_findType);
            State.PushCFunction(_findModule);
            State.PushCFunction(_strings);
            State.PushString(typeof(byte[]).AssemblyQualifiedName);
            State.PushCFunction(_fresh);
            State.PushCFunction(_subscribe);
            State.PushString(typeof(NLua.Lua).Assembly.GetType("NLua.Method.RegisterEventHandler").AssemblyQualifiedName);
            if (State.PCall(7, 4, 0) != LuaStatus.OK)
            {
                throw new LuaException(State.ToString(-1, false));
            }
            State.SetField((int)LuaRegistry.Index, SetKey);
            State.SetField((int)LuaRegistry.Index, GetInPathKey);
            State.SetField((int)LuaRegistry.Index, LuaDLL.Lua.GetTableKey);
            errorFuncRef = State.Ref(LuaRegistry.Index);
            State.PushGlobalTable();
            Global = new LuaTable(State.Ref(LuaRegistry.Index), this);
        }

        public IntPtr L { get; private set; }

        public LuaTable Global { get; private set; }

        internal KeraLua.Lua State { get; private set; }

        public object[] DoString(string chunk)
        {
            int errFunc = BeginCall();
            if (State.LoadBuffer(Encoding.UTF8.GetBytes(chunk), "chunk") != LuaStatus.OK)
            {
                ThrowExceptionFromError(errFunc - 1);
            }
            return Call(errFunc, 0, null);
        }

        public void AddLoader(CustomLoader loader)
        {
            _loaders.Add(loader);
        }

        // Reads the error object on top, restores the stack to oldTop and throws: a C# exception
        // raised inside Lua is rethrown as it is, anything else becomes a LuaException.
        public void ThrowExceptionFromError(int oldTop)
        {
            object error = State.Type(-1) == LuaType.String ? State.ToString(-1, false) : translator.ToObject(-1, typeof(object));
            State.SetTop(oldTop);
            if (error is Exception exception)
            {
                // NLua wraps an exception thrown by C# called from Lua: the C# one is rethrown.
                ExceptionDispatchInfo.Throw(exception is NLua.Exceptions.LuaScriptException && exception.InnerException != null
                    ? exception.InnerException : exception);
            }
            throw new LuaException(error == null ? "nil" : error.ToString());
        }

        public void Dispose()
        {
            if (_lua != null)
            {
                _lua.Dispose();
                _lua = null;
                L = IntPtr.Zero;
            }
        }

        // Pushes the error handler (after releasing references dropped by finalizers) and returns
        // its index; the function and its args go above it, then Call.
        internal int BeginCall()
        {
            if (_lua == null)
            {
                throw new ObjectDisposedException(nameof(LuaEnv));
            }
            ReleaseDeadRefs();
            return LuaDLL.Lua.load_error_func(L, errorFuncRef);
        }

        // Calls the function under the nArgs args on top, then converts its results to types (all
        // of them to object when types is null) and restores the stack to below the handler.
        internal object[] Call(int errFunc, int nArgs, Type[] types)
        {
            if (State.PCall(nArgs, types == null ? -1 : types.Length, errFunc) != LuaStatus.OK)
            {
                ThrowExceptionFromError(errFunc - 1);
            }
            try
            {
                object[] results = new object[types == null ? State.GetTop() - errFunc : types.Length];
                for (int i = 0; i < results.Length; i++)
                {
                    results[i] = translator.ToObject(errFunc + 1 + i, types == null ? typeof(object) : types[i]);
                }
                return results;
            }
            finally
            {
                State.SetTop(errFunc - 1);
            }
        }

        // Calls a helper function kept in the registry; returns its result as type (void: none).
        internal object CallHelper(string key, Type type, params object[] args)
        {
            int errFunc = BeginCall();
            State.GetField(LuaRegistry.Index, key);
            foreach (object arg in args)
            {
                translator.Push(arg);
            }
            object[] results = Call(errFunc, args.Length, type == typeof(void) ? Type.EmptyTypes : new[] { type });
            return results.Length == 0 ? null : results[0];
        }

        internal void ReleaseLater(int reference)
        {
            _deadRefs.Enqueue(reference);
        }

        private void ReleaseDeadRefs()
        {
            while (_deadRefs.TryDequeue(out int reference))
            {
                State.Unref(LuaRegistry.Index, reference);
            }
        }

        // The first loaded type with this full name, or null.
        internal static Type ResolveType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(name, false);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        private int FindType(IntPtr state)
        {
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(state);
            Type type = null;
            try
            {
                type = ResolveType(s.ToString(1, false));
            }
            catch (Exception)
            {
                // A malformed name is not a type.
            }
            if (type == null)
            {
                s.PushNil();
            }
            else
            {
                s.PushString(type.Assembly.FullName);
            }
            return 1;
        }

        // require's searcher: the first loader that returns bytes wins (it may rewrite the path).
        // Returns chunk and path, or nil and a message, or false and a load error.
        private int FindModule(IntPtr state)
        {
            KeraLua.Lua s = KeraLua.Lua.FromIntPtr(state);
            string name = s.ToString(1, false);
            try
            {
                foreach (CustomLoader loader in _loaders)
                {
                    string path = name;
                    byte[] bytes = loader(ref path);
                    if (bytes == null)
                    {
                        continue;
                    }
                    if (s.LoadBuffer(bytes, "@" + path) != LuaStatus.OK)
                    {
                        s.PushBoolean(false);
                        s.Insert(-2);
                        return 2;
                    }
                    s.PushString(path);
                    return 2;
                }
                s.PushNil();
                s.PushString("\n\tno such file '" + name + "' in CustomLoaders!");
            }
            catch (Exception e)
            {
                s.PushBoolean(false);
                s.PushString(e.Message);
            }
            return 2;
        }
    }
}
