using System;
using System.Text;
using GameServer;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// dotnet run --project example -- launch [--frames N]
    /// </summary>
    public static class Program
    {
        private const string ServerRoot = "http://127.0.0.1:47321/";

        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "launch";
            int frames = 600;
            int index = Array.IndexOf(args, "--frames");
            if (index >= 0 && index + 1 < args.Length)
            {
                frames = int.Parse(args[index + 1]);
            }

            // The game's servers are not here: the stand-in answers on the settings' address.
            using (var server = new LocalServer(ServerRoot))
            {
                server.Answer("/update", 200, Encoding.UTF8.GetBytes("1.0.1"));
                switch (mode)
                {
                    case "launch":
                        return Launch(frames);
                    default:
                        Console.Error.WriteLine("usage: launch [--frames N]");
                        return 2;
                }
            }
        }

        private static int Launch(int frames)
        {
            Host.Reset();
            Scenes.BuildLaunch();
            if (!Scenes.RunUntil(Scenes.LaunchFinished, frames))
            {
                Console.Error.WriteLine("GameLaunch did not finish within " + frames + " frames");
                return 1;
            }

            Scenes.RunUntil(() => ImmortalSword.Game.ResVersion == "1.0.1", frames);
            foreach (var call in AndroidJavaObject.Calls)
            {
                Console.WriteLine("[Device] " + call);
            }
            Console.WriteLine("Launched: app " + ImmortalSword.Game.AppVersion + ", resources " + ImmortalSword.Game.ResVersion);
            return 0;
        }
    }
}
