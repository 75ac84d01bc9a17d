using System;
using System.Threading;
using Native;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Unity's part: builds the scenes and prefabs the editor would, and runs frames.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The launch scene: GameLaunch with its Game prefab and a plain reporter prefab.
        /// </summary>
        public static GameLaunch BuildLaunch()
        {
            var gamePrefab = Host.NewPrefab("Game");
            gamePrefab.AddComponent<ImmortalSword.Game>();
            var reporterPrefab = Host.NewPrefab("Reporter");

            var launch = new GameObject("GameLaunch").AddComponent<GameLaunch>();
            launch._gamePrefab = gamePrefab;
            launch._reporterPrefab = reporterPrefab;
            return launch;
        }

        /// <summary>
        /// Runs frames, pausing a millisecond between them as a device would, until done or the
        /// frame limit.
        /// </summary>
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                {
                    return true;
                }
                Host.Frame();
                Thread.Sleep(1);
            }
            return done();
        }

        /// <summary>
        /// GameLaunch.Start ends by starting the native bridge.
        /// </summary>
        public static bool LaunchFinished()
        {
            return UnityEngine.Object.FindObjectOfType<NativeApi>() != null;
        }
    }
}
