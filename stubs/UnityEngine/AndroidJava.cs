// Stands in for UnityEngine.AndroidJavaObject, AndroidJavaClass and AndroidJavaProxy, as a device that is not there:
// every call (Call, CallStatic, GetStatic) is recorded in AndroidJavaObject.Calls and answers the
// type's default, except an AndroidJavaObject result, which is a new handle named after the field or method so
// chained calls work. Nothing answers by itself: a test plays the Java side through AndroidJavaProxy.Invoke and
// AndroidHost.UnitySendMessage (neither AndroidHost nor Calls is a Unity API). Calls is cleared by Host.Reset.
// Leaves out new AndroidJavaObject(class, args), the non-generic CallStatic, Get/Set/SetStatic,
// GetRawObject/GetRawClass, AndroidJNI, proxy equals/hashCode/toString and conversion of proxy return values other
// than AndroidJavaObject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// Not a Unity API: one recorded call. Kind is "Call", "CallStatic" or "GetStatic"; Target is the class
    /// name or the handle's name ("com.unity3d.player.UnityPlayer.currentActivity").
    /// </summary>
    public sealed record AndroidJavaCall(string Target, string Kind, string Name, object[] Args)
    {
        public override string ToString() => $"{Kind} {Target}.{Name}({string.Join(", ", Args)})";
    }

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>Not a Unity API: every call made so far, oldest first.</summary>
        public static readonly List<AndroidJavaCall> Calls = new List<AndroidJavaCall>();

        private readonly string _name;

        static AndroidJavaObject()
        {
            Host.Resetting += () => Calls.Clear();
        }

        private protected AndroidJavaObject(string name)
        {
            _name = name;
        }

        public void Call(string methodName, params object[] args) => Record("Call", methodName, args);

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Record("Call", methodName, args);
            return Answer<ReturnType>(methodName + "()");
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Record("CallStatic", methodName, args);
            return Answer<ReturnType>(methodName + "()");
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Record("GetStatic", fieldName, new object[0]);
            return Answer<FieldType>(fieldName);
        }

        public void Dispose()
        {
        }

        private void Record(string kind, string name, object[] args)
        {
            Calls.Add(new AndroidJavaCall(_name, kind, name, (object[])(args ?? new object[0]).Clone()));
        }

        private T Answer<T>(string member)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(_name + "." + member) : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = new AndroidJavaClass(javaInterface);
        }

        /// <summary>
        /// The Java side calling the interface: runs this object's method of that name (any access level) whose
        /// parameters take the arguments. An AndroidJavaObject result is passed back; any other result gives null.
        /// </summary>
        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var method = GetType().GetMethods(flags).FirstOrDefault(m => m.Name == methodName && Fits(m.GetParameters(), args));
            if (method == null)
            {
                throw new Exception($"No such proxy method: {GetType()}.{methodName}({string.Join(", ", args.Select(a => a?.GetType().Name ?? "null"))})");
            }

            try
            {
                return method.Invoke(this, args) as AndroidJavaObject;
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            if (parameters.Length != args.Length)
            {
                return false;
            }

            for (int i = 0; i < args.Length; i++)
            {
                var type = parameters[i].ParameterType;
                bool fits = args[i] == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(args[i]);
                if (!fits)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>Not a Unity API: the native side's entry into scripts.</summary>
    public static class AndroidHost
    {
        /// <summary>
        /// What the native UnitySendMessage does: finds the active GameObject of that name and calls the method of
        /// that name (any access level) with the message on each of its scripts, enabled or not.
        /// </summary>
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            var go = GameObject.Find(objectName);
            if (go is null)
            {
                Debug.LogError($"SendMessage: object {objectName} not found!");
                return;
            }

            Host.Send(go, methodName, message);
        }
    }
}
