using System;
using UnityEngine;

namespace Native
{
    /// <summary>
    /// The Java side's callback object: its onResponse calls reach the C# delegate, with a code
    /// and a message or with the message alone.
    /// </summary>
    public class AndroidResponse : AndroidJavaProxy
    {
        private const string JavaInterface = "com.unity3d.player.IResponse";

        private readonly Action<string> _onMessage;
        private readonly Action<int, string> _onResult;

        public AndroidResponse(Action<string> callback) : base(JavaInterface)
        {
            _onMessage = callback;
        }

        public AndroidResponse(Action<int, string> callback) : base(JavaInterface)
        {
            _onResult = callback;
        }

        public void onResponse(string message)
        {
            _onMessage?.Invoke(message);
        }

        public void onResponse(int code, string message)
        {
            _onResult?.Invoke(code, message);
        }
    }
}
