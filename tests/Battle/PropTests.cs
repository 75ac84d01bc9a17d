using System.Collections.Generic;
using System.Linq;
using ImmortalSword.Battle;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Enemy.Prop;
using ImmortalSword.Battle.Player;
using ImmortalSword.LuaApi;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class PropTests : ContentWorld
    {
        private static PropUnit Prop(int id, int ln, int col, int switchable = 0)
        {
            return Spawn<PropUnit>(id, switchable, ln, col);
        }

        private static bool Recycled(Unit unit) => unit.transform.parent == BattleSystem.MonsterFactory.transform;

        [Fact]
        public void DamagePropsHurtTheirLineColumnOrNeighboursAndTheLastingOnesGoAtTheNextRoundStart()
        {
            Start();
            var lineHit = Prop(3001, -1, 0);
            var columnHit = Prop(3002, -4, 4);
            var tornado = Prop(3009, -3, 1);
            var fire = Prop(3010, -7, 1);
            var lightning = Prop(3008, -5, 3);
            var targets = new[] { (-1, 2), (-6, 4), (-2, 1), (-7, 2), (-5, 5), (-7, 3) }
                .Select(c => Spawn(101, 1000, c.Item1, c.Item2)).ToArray();
            foreach (var prop in new[] { lineHit, columnHit, tornado, fire, lightning })
            {
                Hit(prop);
            }

            // The sword's damage (20) on the line, the column, the lightning's line or column (icon 0 or 1); 15% of the
            // neighbours' max HP for the tornado; the fire burns them at the next round start.
            var line = Field<BasicProp>(lightning, "_prop").IconIndex == 0;
            Assert.Equal(new[] { 980, 980, 850, 1000, line ? 980 : 1000, line ? 1000 : 980 },
                targets.Select(m => m.Hp));
            Assert.Equal(new[] { true, true, false, false, true },
                new[] { lineHit, columnHit, tornado, fire, lightning }.Select(u => u.Alive));
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            Assert.Equal(950, targets[3].Hp);
            Assert.All(new[] { lineHit, columnHit, lightning }, u => Assert.True(Recycled(u)));
        }

        [Fact]
        public void SwordPropsTurnSplitTakeBackReinforceOrAddASword()
        {
            Start();
            RunUntil(() => Swords.All(s => s.Emitted));
            var swords = Swords.ToArray();
            var direction = swords[0].Direction;
            Hit(Prop(3003, -1, 1), swords[0]);
            Assert.NotEqual(direction, swords[0].Direction);
            Hit(Prop(3004, -1, 3), swords[1]);
            var copy = Field<List<Sword>>(BattleSystem.Immortal, "_copyList").Single();
            Assert.True(copy.IsCopy && copy.Emitted);
            Assert.Equal(13, copy.Damage);
            Hit(Prop(3005, -3, 1), swords[2]);
            Assert.True(swords[2].Recycling);

            Hit(Prop(3007, -3, 3), swords[0]);
            Assert.Equal(new[] { 26, 28, 32 }, swords.Select(s => s.Damage));
            // The added sword, the player's basic one (10 damage), leaves from the hitting one along its path, with the
            // last sword's buffs.
            Hit(Prop(3006, -5, 1), swords[1]);
            Assert.Equal(4, Swords.Count);
            Assert.True(Swords[3].Emitted);
            Assert.Equal(13, Swords[3].Damage);
            // A reload takes the basic damage anew for the added sword too.
            RunLua("require('Data.Player').swordDamage = 20 LuaBattle.RefreshSwordsDamage()");
            Host.Frames(2);
            Assert.Equal(new[] { 30, 32, 35, 20 }, Swords.Select(s => s.Damage));
            Assert.Equal(new[] { "OnSplitSword", "OnAddSword" },
                AllCalls().Where(c => c.StartsWith("On") && c.EndsWith("Sword")));
            RunUntil(() => Calls("OnEmitStart").Length == 2);
            RunUntil(() => Swords.All(s => s.Emitted), 60);
        }

        [Fact]
        public void HeroBuffPropsTellLuaTheyStartGiveTheirBoonForTheirRoundsAndTellLuaTheyEnd()
        {
            Start();
            var ids = new[] { 3013, 3014, 3019, 3015, 3016, 3017, 3018, 3012 };
            var props = ids.Select((id, i) => Prop(id, -1 - i / 3 * 2, i % 3 * 2)).ToArray();
            foreach (var prop in props)
            {
                Hit(prop);
            }

            // Rounds and screen pixels of each prop: ReinforceNormal on line -1, column 0 first.
            Assert.Equal(ids.Select(id => $"OnBuffEnable {id} {(id == 3016 ? 1 : 2)}"),
                Calls("OnBuffEnable").Select(c => string.Join(" ", c.Split(' ').Take(3))));
            Assert.StartsWith("OnBuffEnable 3013 2 (57.5, 1137.5, 10.0)", Calls("OnBuffEnable")[0]);
            Assert.All(props, p => Assert.True(Recycled(p)));
            var legion = Field<UnitBoard>(Legion, "_board");
            // ReinforceNormal and ReinforceAll give every sword (none is an extra one) a 50% ReinforceSuper.
            Assert.Equal(new[] { 30, 33, 37 }, Swords.Select(s => s.Damage));
            Assert.True(Field<bool>(BattleSystem.Controller, "_isAutoAiming"));
            Assert.True(Field<bool>(BattleSystem.FightingRule, "_dropCoin"));

            // Round 2: the sprint takes the legion one more line; every sword launches with two separated copies. The
            // one-round sprint ends at round 3, the others at round 4.
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            RunUntil(() => legion.MovedLines == 3, 30);
            RunUntil(() => Field<List<Sword>>(BattleSystem.Immortal, "_copyList").Count == 6, 300);
            Assert.Empty(Calls("OnBuffDisable"));
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 3);
            Assert.Equal(new[] { "OnBuffDisable 3016" }, Calls("OnBuffDisable"));

            RunUntil(() => Calls("OnPlayerRoundStart").Length == 4);
            Assert.Equal(ids.Select(id => "OnBuffDisable " + id).OrderBy(c => c),
                Calls("OnBuffDisable").OrderBy(c => c));
            Assert.Equal(new[] { 20, 22, 25 }, Swords.Select(s => s.Damage));
            Assert.False(Field<bool>(BattleSystem.Controller, "_isAutoAiming"));
            Assert.False(Field<bool>(BattleSystem.FightingRule, "_dropCoin"));
            Assert.False(Field<bool>(BattleSystem.Immortal, "_hasSeparation"));
        }

        [Fact]
        public void ASwitchablePropCyclesTheStagesPropsUntilAHitFixesItsKind()
        {
            Start();
            var prop = Prop(3001, -1, 1, 1);
            var seen = new List<uint>();
            RunUntil(() =>
            {
                if (seen.LastOrDefault() != prop.CommonId)
                {
                    seen.Add(prop.CommonId);
                }
                return seen.Count == 4;
            }, 600);
            Assert.Equal(new uint[] { 3001, 3002, 3001, 3002 }, seen);

            // Now a ColumnHit: it hurts column 1 and stays one.
            var target = Spawn(101, 1000, -5, 1);
            Hit(prop);
            Assert.Equal(980, target.Hp);
            Host.Frames(120);
            Assert.Equal(3002u, prop.CommonId);
        }

        [Fact]
        public void ATwoCellSwitchablePropThatSwitchedToAOneCellPropGoesBackToItsPoolAtTheNormalSize()
        {
            Start();
            var prop = Prop(3020, -1, 1, 1);
            Near(Vector3.one * 2, prop.transform.localScale);
            RunUntil(() => prop.CommonId == 3002, 600);
            prop.Kill();
            Assert.True(Recycled(prop));
            Near(Vector3.one, prop.transform.localScale);
        }

        [Fact]
        public void APropOfAKindNoPropClassTakesGoesWhenHit()
        {
            Start();
            var prop = Prop(3021, -1, 1);
            Hit(prop);
            Assert.True(Recycled(prop));
        }

        [Fact]
        public void OfTheThreeFixedPropsTheFirstHitWinsAndAnyLeftGoAtTheNextRoundStart()
        {
            Start();
            LuaBattle.SpawnFixedProps(3007, 3012, 3001);
            var fixedProps = Legion.transform.Find("Fixed").GetComponentsInChildren<PropUnit>();
            Assert.Equal(new uint[] { 3007, 3012, 3001 }, fixedProps.Select(p => p.CommonId));
            Hit(fixedProps[1]);
            Assert.True(Field<bool>(BattleSystem.FightingRule, "_dropCoin"));
            Assert.All(fixedProps, p => Assert.True(Recycled(p)));
            Hit(fixedProps[0]);
            Assert.Equal(20, Swords[0].Damage);

            LuaBattle.SpawnFixedProps(3007, 0, 0);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            Assert.Empty(Legion.transform.Find("Fixed").GetComponentsInChildren<PropUnit>());
        }

        [Fact]
        public void PropsReachingTheBottomLineGoWhileTheGameGoesOn()
        {
            Start();
            // Line -8 is the last lane; the next advance takes it past.
            var prop = Prop(3001, -8, 2);
            var front = Spawn(101, 1000, -7, 2);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            Assert.True(Recycled(prop));
            Assert.True(front.Alive);
            Assert.Empty(Calls("OnGameOver"));
        }
    }
}
