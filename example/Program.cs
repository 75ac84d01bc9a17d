using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GameServer;
using ImmortalSword.Battle;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// dotnet run --project example -- launch [--frames N]
    /// dotnet run --project example -- battle [touches.txt] [--frames N] [--rune ID] [--stage N]
    /// </summary>
    public static class Program
    {
        private const string ServerRoot = "http://127.0.0.1:47321/";

        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "launch";
            int frames = mode == "battle" ? 6000 : 600;
            int index = Array.IndexOf(args, "--frames");
            if (index >= 0 && index + 1 < args.Length)
            {
                frames = int.Parse(args[index + 1]);
            }
            index = Array.IndexOf(args, "--rune");
            string rune = index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
            index = Array.IndexOf(args, "--stage");
            int stage = index >= 0 && index + 1 < args.Length ? int.Parse(args[index + 1]) : 1;

            // The game's servers are not here: the stand-in answers on the settings' address.
            using (var server = new LocalServer(ServerRoot))
            {
                server.Answer("/update", 200, Encoding.UTF8.GetBytes("1.0.1"));
                switch (mode)
                {
                    case "launch":
                        return Launch(frames);
                    case "battle":
                        return Battle(args.Length > 1 && !args[1].StartsWith("--") ? args[1] : null, frames, rune, stage);
                    default:
                        Console.Error.WriteLine("usage: launch [--frames N] | battle [touches.txt] [--frames N] [--rune ID] [--stage N]");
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

        /// <summary>
        /// After the launch: the battle scene, a game started as the Lua screen does, then frames until the game is
        /// over (the controller is switched off) or the limit. A touches file holds lines "frame x y down|up":
        /// the finger at screen pixel (x, y) from the bottom left, pressed (or moved while pressed) or lifted, at that
        /// frame of the game; '#' starts a comment.
        /// </summary>
        private static int Battle(string touchesFile, int frames, string rune, int stage)
        {
            var touches = touchesFile == null ? new List<string[]>() : File.ReadLines(touchesFile)
                .Select(l => l.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(p => p.Length == 4).ToList();
            int code = Launch(2000);
            if (code != 0)
            {
                return code;
            }

            BattleScene.Load();
            if (rune != null)
            {
                // The Lua proxy adds it to the first sword and casts it on the first player round.
                ImmortalSword.XLua.LuaHelper.DoString("CSharpProxy.BattleProxy.rune = " + uint.Parse(rune));
            }
            // The stage the player picked, as the stage-select screen sets it.
            ImmortalSword.XLua.LuaHelper.DoString("require('Data.Player').stage = " + stage);
            BattleScene.StartGame();
            int frame = 0;
            for (; frame < frames && BattleSystem.Controller.enabled; frame++)
            {
                foreach (var t in touches.Where(t => int.Parse(t[0]) == frame))
                {
                    Console.WriteLine($"[Touch] frame {frame}: {t[1]} {t[2]} {t[3]}");
                    InputFeed.Touch(new Vector2(float.Parse(t[1]), float.Parse(t[2])), t[3] == "down");
                }

                Host.Frame();
            }

            Console.WriteLine(frame < frames ? $"Battle over after {frame} frames" : $"Frame limit of {frames} reached");
            return 0;
        }
    }
}
