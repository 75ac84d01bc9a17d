using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Example;
using ImmortalSword;
using ImmortalSword.Battle;
using ImmortalSword.Battle.Player;
using Tests.XLua;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>
    /// A world after the launch with the example's battle scene loaded. Every BattleProxy call is recorded as
    /// "Name arg arg..." in the Lua list calls.
    /// </summary>
    public abstract class BattleWorld : LuaWorld
    {
        protected BattleWorld()
        {
            // Statics outlive a world: BattleSystem's proxy (into an earlier world's Lua) and game flags, the
            // player's graphics switches.
            foreach (var (type, name, value) in new (Type, string, object)[]
            {
                (typeof(BattleSystem), "_luaProxy", null), (typeof(BattleSystem), "_battleEntered", false),
                (typeof(BattleSystem), "_battleStarted", false), (typeof(Game), "_graphicsConfig", null),
                (typeof(SeasonController), "_seasonSwitchEnable", true), (typeof(SeasonController), "_seasonEffectEnable", true),
            })
            {
                type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
            }

            DoLua(@"calls = {}
                for name, f in pairs(CSharpProxy.BattleProxy) do
                    CSharpProxy.BattleProxy[name] = function(self, ...)
                        local call = { name }
                        for i = 1, select('#', ...) do call[#call + 1] = tostring((select(i, ...))) end
                        calls[#calls + 1] = table.concat(call, ' ')
                        return f(self, ...)
                    end
                end");
            BattleScene.Load();
        }

        protected static IReadOnlyList<Sword> Swords => BattleSystem.Immortal.AllSwords;

        protected static string[] AllCalls()
        {
            return ((string)RunLua("return table.concat(calls, '\\n')")[0]).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        protected static string[] Calls(string name)
        {
            return AllCalls().Where(c => c == name || c.StartsWith(name + " ")).ToArray();
        }

        /// <summary>
        /// Runs a chunk with LuaBattle in scope; its results.
        /// </summary>
        protected static object[] RunLua(string chunk)
        {
            return XLuaManager.Instance.GetLuaEnv().DoString("local LuaBattle = CS.ImmortalSword.LuaApi.LuaBattle " + chunk);
        }

        protected static void RunUntil(Func<bool> done, int frames = 1200)
        {
            Assert.True(Host.RunUntil(done, frames));
        }

        /// <summary>
        /// Starts a game as the Lua screen does and runs to its first player round: the stage's first line (three
        /// monsters of 20 HP on line 0, columns 0, 2, 4) stands on the top lane, the swords are about to launch.
        /// </summary>
        protected static void StartToPlayerRound()
        {
            BattleScene.StartGame();
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 1);
        }

        /// <summary>
        /// A drag and release on the controller after the round's launch: nothing fails, no aim line shows, no second
        /// launch.
        /// </summary>
        protected static void DragAimsNothing()
        {
            var line = BattleSystem.Controller.GetComponentsInChildren<LineRenderer>()[1];
            var log = CaptureLog(() =>
            {
                InputFeed.Touch(new Vector2(160, 640), true);
                Host.Frames(3);
                InputFeed.Touch(new Vector2(160, 640), false);
                Host.Frames(3);
            });
            Assert.DoesNotContain("Exception", log);
            Assert.False(line.enabled);
            Assert.Single(Calls("OnEmitStart"));
        }

        protected static double[] Numbers(string chunk)
        {
            return RunLua(chunk).Select(v => Math.Round(Convert.ToDouble(v), 1)).ToArray();
        }

        /// <summary>
        /// A call with its numbers to one decimal.
        /// </summary>
        protected static string Rounded(string call)
        {
            return string.Join(" ", call.Split(' ').Select(p =>
                double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? Math.Round(d, 1).ToString(CultureInfo.InvariantCulture) : p));
        }

        /// <summary>
        /// Effects of a prefab now playing on the effect layer.
        /// </summary>
        protected static int Effects(string prefab)
        {
            var layer = BattleSystem.EffectLayer;
            return Enumerable.Range(0, layer.childCount).Count(i => layer.GetChild(i).name == prefab + "(Clone)");
        }

        protected static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");
        }
    }
}
