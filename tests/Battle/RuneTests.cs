using System.Linq;
using Example;
using ImmortalSword.Battle;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.LuaApi;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    /// <summary>
    /// Runes as Lua adds and casts them (LuaBattle.AddRune/CastRune); the Lua proxy lets a cast rune go on
    /// (ContinueRune) as soon as it hears of it. The rune rows are the 4000s of Data/Skill.lua.
    /// </summary>
    public class RuneTests : BattleWorld
    {
        // Screen pixels of line 0's cells on the top lane: column c at x = 112.5 + 110 c.
        private static Vector2 Cell(int col) => new Vector2(112.5f + 110 * col, 1232.5f);

        private static MonsterUnit Monster(int ln, int col) => BattleSystem.MonsterLegion.GetMonster(ln, col);

        private static void Add(uint id)
        {
            RunLua($"LuaBattle.AddRune({id}, 1, 0, 0, 0, 0)");
        }

        private static void Cast(uint id)
        {
            RunLua($"LuaBattle.AddRune({id}, 1, 0, 0, 0, 0) LuaBattle.CastRune({id})");
        }

        // The first sword (20) hits the monster where it stands.
        private static void Hit(MonsterUnit monster, int times)
        {
            var sword = Swords[0];
            for (var i = 0; i < times; i++)
            {
                sword.transform.position = monster.Position;
                BattleSystem.FightingRule.HitUnit(sword, monster.Collider);
            }
        }

        private static int[] Hps(params (int ln, int col)[] cells) => cells.Select(c => Monster(c.ln, c.col).Hp).ToArray();

        // Around (0, 1), struck below: line 0 holds 20s at columns 0, 2, 4 and 1000s at 1 and 3; line 1 1000s at 1
        // and 2.
        private static MonsterUnit Surrounded()
        {
            StartToPlayerRound();
            RunLua("for _, c in ipairs({ { 0, 1 }, { 0, 3 }, { 1, 1 }, { 1, 2 } }) do LuaBattle.SpawnOne(101, 1000, c[1], c[2]) end");
            return Monster(0, 1);
        }

        [Fact]
        public void ARuneOnOneEnemyWaitsForATapOnAHighlightedMonsterThenLuaHearsOfItAndAimingComesBack()
        {
            StartToPlayerRound();
            RunLua("LuaBattle.SpawnOne(101, 100, 0, 1, false)");
            var target = Monster(0, 1);
            Cast(4001);
            Assert.True(BattleSystem.Controller.InSelecting);
            Assert.True(target.Selectable && Monster(0, 0).Selectable);
            Assert.NotNull(target.transform.Find("SelectableMark(Clone)"));

            // A tap on an empty cell selects nothing.
            InputFeed.Tap(Cell(3));
            Host.Frames(5);
            Assert.Empty(Calls("OnRuneCasted"));
            InputFeed.Tap(Cell(1));
            Host.Frames(3);
            Assert.Equal(new[] { "OnRuneCasted 4001" }, Calls("OnRuneCasted"));
            Assert.False(target.Selectable || Monster(0, 0).Selectable || BattleSystem.Controller.InSelecting);

            // The constant hit lands after the rune's delay, on the tapped monster only.
            Assert.Equal(1, Effects("rune"));
            RunUntil(() => target.Hp < 100, 30);
            Assert.Equal(new[] { 70, 20 }, new[] { target.Hp, Monster(0, 0).Hp });
            Assert.Equal(1, Effects("runehit"));

            var line = BattleSystem.Controller.GetComponentsInChildren<LineRenderer>()[1];
            InputFeed.Touch(new Vector2(160, 640), true);
            RunUntil(() => line.enabled, 30);
        }

        [Fact]
        public void ARuneLandingAfterTheHerosOwnLaunchLeavesTheAimDisarmed()
        {
            StartToPlayerRound();
            Cast(4001);
            // The hero launches by itself 60 frames into the round; the tap comes just before, its hit 200 ms later.
            Host.Frames(55);
            InputFeed.Tap(Cell(0));
            RunUntil(() => !Monster(0, 0).Alive, 30);
            Assert.Single(Calls("OnEmitStart"));
            // The rune completes 0.3 s after its hit.
            Host.Frames(20);
            DragAimsNothing();
        }

        [Fact]
        public void DamageRunesHitByTheirTypeAndOneClearingTheBoardStartsTheMonsterRound()
        {
            StartToPlayerRound();
            var monsters = new[] { Monster(0, 0), Monster(0, 2), Monster(0, 4) };
            // Percent on all: half the rune sword's 20.
            Cast(4002);
            Host.Frames(2);
            Assert.Equal(new[] { 10, 10, 10 }, monsters.Select(m => m.Hp));
            Assert.Equal(3, Effects("runehit"));

            // Fatal on a tapped monster: its remaining hp.
            Cast(4003);
            InputFeed.Tap(Cell(2));
            Host.Frames(4);
            Assert.False(monsters[1].Alive);
            Assert.Equal(new[] { 10, 10 }, new[] { monsters[0].Hp, monsters[2].Hp });

            // Three percent hits on a random monster each: the last two fall, then the next line comes.
            Cast(4004);
            RunUntil(() => LuaBattle.GetMonsterCount() == 0, 60);
            Assert.Single(Calls("SpawnMonsters"));
            RunUntil(() => Calls("SpawnMonsters").Length == 2, 120);
            Assert.Equal(new[] { "OnRuneCasted 4002", "OnRuneCasted 4003", "OnRuneCasted 4004" }, Calls("OnRuneCasted"));
            Assert.Empty(Calls("OnHitUnit"));
        }

        [Fact]
        public void RetreatReorderAndSealRunesActOnTheLegionAndANewPlayerRoundFollowsTheMove()
        {
            StartToPlayerRound();
            RunLua("LuaBattle.SpawnOne(101, 50, 1, 1, false) LuaBattle.SpawnOne(314, 50, 1, 3, false)");
            var behind = new[] { Monster(1, 1), Monster(1, 3) };
            // Reorder packs the units, the back ones first, left to right into the free cells of line 0.
            Cast(4010);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2, 60);
            Assert.Equal(new[] { behind[0], behind[1] }, new[] { Monster(0, 0), Monster(0, 1) });
            Assert.Equal(1, Effects("rune"));

            // Seal turns the shrinking monster's feature off.
            Assert.Equal(0.6f, behind[1].ScaleRate, 3);
            Cast(4011);
            Host.Frame();
            Assert.Equal(1f, behind[1].ScaleRate, 3);

            // Retreat pushes the legion back two lines and tells Lua.
            Cast(4005);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 3, 60);
            Assert.Equal(new[] { "OnLegionRetreat 2" }, Calls("OnLegionRetreat"));
            Near(new Vector3(0, 0.95f, 0), BattleSystem.MonsterLegion.MovableNode.localPosition);
            Assert.Equal(new[] { "OnRuneCasted 4010", "OnRuneCasted 4011", "OnRuneCasted 4005" }, Calls("OnRuneCasted"));
        }

        [Fact]
        public void PassiveRunesTakeHoldOnceWhenAdded()
        {
            StartToPlayerRound();
            // Reinforce: half as much again on every sword, each lit by the rune's sword light.
            Add(4008);
            Host.Frame();
            Assert.Equal(new[] { 30, 33, 37 }, Swords.Select(s => s.Damage));
            Assert.All(Swords, s => Assert.NotNull(s.transform.Find("light(Clone)")));

            // Penetrate: a shielded side no longer blocks.
            RunLua("LuaBattle.SpawnOne(101, 100, 0, 1, false)");
            var shielded = Monster(0, 1);
            shielded.SetBorderType(BorderType.Shield);
            Hit(shielded, 1);
            Assert.Equal(100, shielded.Hp);
            Add(4013);
            Hit(shielded, 1);
            Assert.Equal(70, shielded.Hp);

            // Super aim and the mirror sword: once aiming is back, the drag previews three reflections and its mirror
            // image from the top of the board.
            Add(4019);
            Cast(4007);
            InputFeed.Touch(new Vector2(160, 640), true);
            Host.Frames(2);
            var lines = BattleSystem.Controller.GetComponentsInChildren<LineRenderer>().Where(l => l.enabled).ToArray();
            Assert.Equal(8, lines.Length);
            Near(new Vector3(0, -4.1f, 0), lines[0].GetPosition(0));
            Near(new Vector3(0, 6.875f, 0), lines[4].GetPosition(0));
        }

        [Fact]
        public void ChainLightningAndXLightStrikeAroundTheMonsterOfEveryThirdHit()
        {
            var struck = Surrounded();
            // Chain: half the sword's damage on one neighbour.
            Add(4012);
            Hit(struck, 2);
            Assert.Equal(0, Effects("chain"));
            Hit(struck, 1);
            Assert.Equal(1, Effects("chain"));
            Assert.Equal(new[] { 20, 20, 1000, 990 }, Hps((0, 0), (0, 2), (1, 1), (1, 2)));

            // Lightning: the rest of its line and its column.
            Add(4016);
            Hit(struck, 3);
            Assert.Equal(new[] { 10, 10, 10, 990, 990, 990 }, Hps((0, 0), (0, 2), (0, 4), (0, 3), (1, 1), (1, 2)));
            Assert.Equal(new[] { 1, 1 }, new[] { Effects("line"), Effects("column") });

            // The X light: the cells on its diagonals, under two crossed strokes.
            Add(4017);
            Hit(struck, 3);
            Assert.Equal(new[] { 10, 980, 980 }, Hps((0, 0), (1, 1), (1, 2)));
            Assert.Equal(2, Effects("xlight"));
            Assert.Equal(1000 - 9 * 20, struck.Hp);
        }

        [Fact]
        public void FireSwordRainWindWallAndSpiderWebOnEveryThirdHit()
        {
            var struck = Surrounded();
            // Fire burns the struck monster and its neighbours: 5% of their max hp each round.
            Add(4015);
            Hit(struck, 3);
            var burning = new[] { (0, 0), (0, 1), (0, 2), (1, 1), (1, 2) }.Select(c => Monster(c.Item1, c.Item2));
            Assert.All(burning, m => Assert.NotNull(m.transform.Find("hit(Clone)")));
            Assert.Null(Monster(0, 3).transform.Find("hit(Clone)"));

            // The sword rain: half the rune sword's damage on every monster, after the rune's delay.
            Add(4018);
            Hit(struck, 3);
            Assert.Equal(1, Effects("rune"));
            Host.Frame();
            Assert.Equal(new[] { 10, 10, 10, 990, 990, 990 }, Hps((0, 0), (0, 2), (0, 4), (0, 3), (1, 1), (1, 2)));

            // The wind wall rises in the struck lane and takes a tenth of the hp of each monster in it.
            Add(4020);
            Hit(struck, 3);
            Host.Frames(2);
            Assert.Equal(new[] { 9, 9, 9, 891, 990 }, Hps((0, 0), (0, 2), (0, 4), (0, 3), (1, 1)));

            // The web on the struck cell passes a quarter of each later hit there to the monsters around it.
            Add(4021);
            Hit(struck, 3);
            Assert.NotNull(BattleSystem.MonsterLegion.MovableNode.Find("web(Clone)"));
            Hit(struck, 1);
            Assert.Equal(new[] { 4, 4, 985, 985 }, Hps((0, 0), (0, 2), (1, 1), (1, 2)));
        }

        [Fact]
        public void ARuneLetGoWithTheSwordsItWasOnNoLongerActsOnHits()
        {
            var struck = Surrounded();
            // The wind wall, added in battle; the rebuilt swords carry no rune of their own.
            Add(4020);
            RunLua("LuaBattle.ChangeSwords()");
            RunUntil(() => Swords.Count == 3, 60);
            Hit(struck, 3);
            Host.Frames(2);
            Assert.Equal(new[] { 20, 20, 20, 1000 }, Hps((0, 0), (0, 2), (0, 4), (0, 3)));
        }

        [Fact]
        public void FrozenStopsTheLegionOnEverySecondKillAndGenerateBuffSpawnsPropsEachRound()
        {
            StartToPlayerRound();
            RunLua("LuaBattle.SpawnOne(101, 1000, 0, 5, false)");
            Add(4006);
            Hit(Monster(0, 0), 1);
            Assert.Equal(0, Effects("rune"));
            Hit(Monster(0, 2), 1);
            Assert.Equal(1, Effects("rune"));
            Add(4009);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            Assert.Equal(new[] { "SkipSpawnMonsters" }, Calls("SkipSpawnMonsters"));
            Assert.Single(Calls("SpawnMonsters"));
            var props = new System.Collections.Generic.List<PropUnit>();
            foreach (var unit in BattleSystem.MonsterLegion.GetAllUnits())
            {
                if (unit is PropUnit prop)
                {
                    props.Add(prop);
                }
            }

            // Two line hits (prop 3001) at most alive at once; a sword through one strikes its line.
            Assert.Equal(2, props.Count);
            BattleSystem.FightingRule.HitUnit(Swords[0], props[0].Collider);
            Assert.Equal(1, Effects("line"));
        }

        [Fact]
        public void TheRuneOfThePlayersSwordIsAddedAtEachStartUnlessLuaDisabledRunesFirst()
        {
            // Runes disabled as the game starts, before the swords are loaded: none is added.
            RunLua("require('Data.Player').swordSkill = 4008");
            BattleScene.StartGame();
            RunLua("LuaBattle.DisableRune()");
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 1);
            Assert.Equal(new[] { 20, 22, 25 }, Swords.Select(s => s.Damage));

            // A released game lets its rune go, so every later game gets the sword's rune again.
            for (var game = 2; game <= 3; game++)
            {
                RunLua("LuaBattle.GameStop()");
                BattleScene.StartGame();
                RunUntil(() => Calls("OnPlayerRoundStart").Length == game);
                Assert.Equal(new[] { 30, 33, 37 }, Swords.Select(s => s.Damage));
            }
        }

        [Fact]
        public void ARuneIsCastOnlyBeforeTheLaunchOnceAtATimeAndNotWithoutAMonsterToTap()
        {
            StartToPlayerRound();
            Cast(4001);
            RunLua("LuaBattle.CastRune(4001)");
            InputFeed.Tap(Cell(0));
            Host.Frames(3);
            Assert.Single(Calls("OnRuneCasted"));

            // An empty board leaves nothing to highlight: the rune is not cast and waits for another try.
            RunLua("LuaBattle.ResetMonsterLegion()");
            Cast(4003);
            Assert.False(BattleSystem.Controller.InSelecting);
            RunLua("LuaBattle.SpawnOne(101, 100, 0, 1, false) LuaBattle.CastRune(4003)");
            Assert.True(BattleSystem.Controller.InSelecting && Monster(0, 1).Selectable);

            RunLua("LuaBattle.ResetMonsterLegion() LuaBattle.SpawnOne(101, 1000, 0, 1, false)");
            RunUntil(() => Calls("OnEmitStart").Length == 1, 120);
            Cast(4002);
            Host.Frames(3);
            Assert.Single(Calls("OnRuneCasted"));
        }

        [Fact]
        public void ARuneOnOneEnemyButTheBossLeavesTheBossDarkAndAPercentHitDealsAtLeastOne()
        {
            RunLua("local P = require('Data.Player') P.swordDamage = 0 P.swords[1].damage = 1");
            StartToPlayerRound();
            RunLua("LuaBattle.SpawnBoss(201, 500)");
            var monsters = new System.Collections.Generic.List<MonsterUnit>();
            BattleSystem.MonsterLegion.GetAllMonster(monsters);
            var boss = monsters.Single(m => m.IsBoss);
            Cast(4003);
            Assert.True(Monster(0, 0).Selectable && !boss.Selectable);
            InputFeed.Tap(Cell(0));
            Host.Frames(3);
            Cast(4001);
            Assert.True(boss.Selectable);
            InputFeed.Tap(Cell(2));
            Host.Frames(3);

            // Every monster, the boss once, takes half of the first sword's 1: rounded down, then raised to 1.
            Cast(4002);
            Host.Frames(2);
            Assert.Equal(new[] { 499, 19 }, new[] { boss.Hp, Monster(0, 4).Hp });
        }
    }
}
