/*
 * Calls are routed to the current Unity activity, read on first use from the static
 * currentActivity field of the UnityPlayer class and kept while it is non-null. The instance calls
 * and the static call all go through that cached object.
 */
using UnityEngine;

namespace Native
{
    /// <summary>
    /// Calls into the game's Android activity, the one UnityPlayer.currentActivity holds.
    /// </summary>
    public static class Android
    {
        private static AndroidJavaObject _activity;

        private static AndroidJavaObject Activity
        {
            get
            {
                if (_activity == null)
                {
                    // The using disposes only the class wrapper; the activity object read from it
                    // stays cached in the field.
                    using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    {
                        _activity = player.GetStatic<AndroidJavaObject>("currentActivity");
                    }
                }
                return _activity;
            }
        }

        public static void CallActivity(string method, params object[] args)
        {
            Activity.Call(method, args);
        }

        public static T CallActivity<T>(string method, params object[] args)
        {
            return Activity.Call<T>(method, args);
        }

        /// <summary>
        /// A static method of the activity's class.
        /// </summary>
        public static T CallStatic<T>(string method, params object[] args)
        {
            // Runs a static method of the activity's Java class through the cached activity
            // object.
            return Activity.CallStatic<T>(method, args);
        }
    }
}
