using System.Collections.Generic;
using System.Linq;
using Example;
using ImmortalSword.Battle;
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Player;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>
    /// The hero and its swords follow the player's data (Data/Player.lua) when Lua asks them to.
    /// </summary>
    public class HeroTests : ContentWorld
    {
        // What a Lua screen does when the player unlocks the next sword.
        private const string Unlock = "local P = require('Data.Player') "
            + "table.insert(P.swords, table.remove(P.lockedSwords, 1)) P.unlockSwords = P.unlockSwords + 1 ";

        private static Transform Model => BattleSystem.Immortal.transform.Find("Model");

        [Fact]
        public void InTheLobbyTheHeroWearsThePlayersModelAndCarriesItsSwordsWithTheirDamage()
        {
            RunLua("LuaBattle.UpdateHeroModel() LuaBattle.ChangeSwords()");
            RunUntil(() => Swords.Count == 3, 10);
            Assert.Equal(new[] { "Hero01(Clone)" }, Enumerable.Range(0, Model.childCount).Select(i => Model.GetChild(i).name));
            // Each sword's damage adds the player's basic 10.
            Assert.Equal(new[] { "Sword01(Clone)", "Sword01(Clone)", "Sword02(Clone)" }, Swords.Select(s => s.name));
            Assert.Equal(new[] { 20, 22, 25 }, Swords.Select(s => s.Damage));

            RunLua("local P = require('Data.Player') P.heroModel = 'Hero02' P.swords[1] = { id = 6, path = 'Sword02', damage = 30 } "
                + "LuaBattle.UpdateHeroModel() LuaBattle.ChangeSwords()");
            RunUntil(() => Swords.Count == 3 && Swords[0].name == "Sword02(Clone)", 10);
            Assert.Equal(new[] { "Hero02(Clone)" }, Enumerable.Range(0, Model.childCount).Select(i => Model.GetChild(i).name));
            Assert.Equal(new[] { "Sword02(Clone)", "Sword01(Clone)", "Sword02(Clone)" }, Swords.Select(s => s.name));
            Assert.Equal(new[] { 40, 22, 25 }, Swords.Select(s => s.Damage));

            RunLua("local P = require('Data.Player') P.swordDamage = 20 P.swords[2].damage = 50 LuaBattle.RefreshSwordsDamage()");
            Host.Frames(2);
            Assert.Equal(new[] { 50, 70, 35 }, Swords.Select(s => s.Damage));
        }

        [Fact]
        public void ASwordUnlockedBeforeTheLaunchJoinsItOneUnlockedInFlightLaunchesAtOnceAndLuaCanRecallThemAll()
        {
            StartToPlayerRound();
            RunLua(Unlock + "LuaBattle.AddSwords()");
            RunUntil(() => Calls("OnEmitStart").Length == 1, 120);
            RunUntil(() => Swords.Count(s => s.Emitted) == 4, 60);
            Assert.Equal(30, Swords[3].Damage);

            RunLua(Unlock + "LuaBattle.AddAndEmitUnlockSwords()");
            RunUntil(() => Swords.Count == 5 && Swords[4].Emitted, 10);
            Assert.Equal(35, Swords[4].Damage);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);

            RunUntil(() => Swords.All(s => s.Emitted), 120);
            RunLua("LuaBattle.RecycleSwordImmediately()");
            Assert.All(Swords, s => Assert.True(s.Recycling));
            RunUntil(() => Calls("SpawnMonsters").Length == 3, 300);
        }

        [Fact]
        public void SwordsRebuiltInBattleTakeTheSwordsRuneAgain()
        {
            // Reinforce, the first sword's rune: half as much again on every sword, the new one too.
            RunLua("require('Data.Player').swordSkill = 4008");
            StartToPlayerRound();
            RunLua(Unlock + "LuaBattle.AddSwords()");
            RunUntil(() => Swords.Count == 4, 60);
            Host.Frame();
            Assert.Equal(new[] { 30, 33, 37, 45 }, Swords.Select(s => s.Damage));
        }

        [Fact]
        public void SeparatedLinesTakeTheReflectionsSetWhileTheyWereOff()
        {
            StartToPlayerRound();
            BattleSystem.Immortal.AddBuff(BuffType.Separation, 3, 50);
            BattleSystem.Immortal.RemoveBuff(BuffType.Separation);
            // Super aim: three reflections, four segments a line.
            RunLua("LuaBattle.AddRune(4007, 1, 0, 0, 0, 0) LuaBattle.CastRune(4007)");
            BattleSystem.Immortal.AddBuff(BuffType.Separation, 3, 50);
            InputFeed.Touch(new Vector2(160, 640), true);
            Host.Frames(2);
            Assert.Equal(12, BattleSystem.Controller.GetComponentsInChildren<LineRenderer>().Count(l => l.enabled));
        }

        [Fact]
        public void SeparatedCopiesFlyTheirOwnAimedLines()
        {
            StartToPlayerRound();
            // The Separation prop, hit: the buff splits the hero off two copies; a finished rune arms the aim.
            Hit(Legion.SpawnOne(3015, 0, -1, 1));
            BattleSystem.OnRuneCompleted();
            InputFeed.Tap(new Vector2(160, 640));
            // Each copy's direction as first seen; the list holds each sword's copies in separation order.
            var copies = Field<List<Sword>>(BattleSystem.Immortal, "_copyList");
            var launched = new List<Vector2>();
            RunUntil(() =>
            {
                launched.AddRange(copies.Skip(launched.Count).Select(c => c.Direction));
                return launched.Count == 6;
            }, 60);
            var drawers = Field<LineDrawer[]>(BattleSystem.Controller, "_lindDrawers");
            for (var i = 0; i < launched.Count; i++)
            {
                Near(drawers[1 + i % 2].Direction, launched[i]);
            }
            // Not the fan (-70, 0 and 70 degrees): 26 degrees left of up.
            Near(new Vector2(-0.4384f, 0.8988f), launched[0]);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
        }

        [Fact]
        public void MirrorCopiesLeaveTheTopOfTheBoardAlongTheAimMirrored()
        {
            StartToPlayerRound();
            // The mirror sword rune (half damage), cast: once it completes, aiming is back.
            RunLua("LuaBattle.AddRune(4019, 1, 0, 0, 0, 0) LuaBattle.CastRune(4019)");
            // (160, 640) is 26 degrees left of up from the emit point; the mirror flies 26 degrees left of down.
            InputFeed.Tap(new Vector2(160, 640));
            // Each copy as first seen, on the frame it leaves the mirror point: the spawn line's centre, over the screen.
            var launched = new System.Collections.Generic.Dictionary<Sword, (Vector2 dir, Vector3 at, int damage)>();
            RunUntil(() =>
            {
                foreach (var copy in BattleSystem.Immortal.GetComponentsInChildren<Sword>().Where(s => s.IsCopy && !launched.ContainsKey(s)))
                {
                    launched[copy] = (copy.Direction, copy.Position, copy.Damage);
                }
                return launched.Count == 3;
            }, 60);
            Assert.Equal(new[] { 10, 11, 12 }, launched.Values.Select(c => c.damage).OrderBy(d => d));
            Assert.All(launched.Values, c => Near(new Vector2(-0.4384f, -0.8988f), c.dir));
            Assert.All(launched.Values, c => Assert.True(c.at.y > 6.6f));
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
        }

        [Fact]
        public void NeverAimedMirrorCopiesFlyTheFanMirroredAndComeBack()
        {
            StartToPlayerRound();
            RunLua("LuaBattle.AddRune(4019, 1, 0, 0, 0, 0) LuaBattle.CastRune(4019)");
            // Nobody aims: the hero launches its fan (-70, 0 and 70 degrees from up), each copy its sword's line downward.
            var copies = Field<List<Sword>>(BattleSystem.Immortal, "_copyList");
            var launched = new List<Vector2>();
            RunUntil(() =>
            {
                launched.AddRange(copies.Skip(launched.Count).Select(c => c.Direction));
                return launched.Count == 3;
            }, 120);
            Near(new Vector2(-0.9397f, -0.342f), launched[0]);
            Near(new Vector2(0, -1), launched[1]);
            Near(new Vector2(0.9397f, -0.342f), launched[2]);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
        }
    }
}
