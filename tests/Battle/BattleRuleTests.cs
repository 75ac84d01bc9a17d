/*
 * Tests battle rules one by one on the scene BattleWorld loads: where a new line lands, a freeze
 * ending on an empty board, kill counting across games, Lua going on after a bad line, loader
 * timing and the aiming range. Each test advances frames through Host and judges by scene state
 * and the BattleProxy calls Lua recorded.
 */
using Example;
using ImmortalSword.Asset;
using ImmortalSword.Battle;
using ImmortalSword.Battle.Player;
using ImmortalSword.LuaApi;
using SelmeTix.Unity;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class BattleRuleTests : BattleWorld
    {
        [Fact]
        public void ATailFallenInFrontOfTheSpawnLineGetsTheNextLineRightBehindItSlidingDown()
        {
            StartToPlayerRound();
            RunLua("LuaBattle.SpawnOne(101, 1000, 0, 1, false)");
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            var legion = BattleSystem.MonsterLegion;
            foreach (var col in new[] { 1, 3, 5 })
            {
                BattleSystem.FightingRule.HurtMonster(legion.GetMonster(1, col), 100);
            }

            // After the hurts, the test waits for the third SpawnMonsters call, whose first
            // argument 2 names the stage's third line.
            RunUntil(() => Calls("SpawnMonsters").Length == 3);
            Assert.StartsWith("SpawnMonsters 2 0 ", Calls("SpawnMonsters")[2]);
            // The stage's third line (40 HP on columns 0, 1, 4, 5) lands on line 1, an odd line: its first cell lies
            // half a cell left of line 0's (-2.475).
            var monster = legion.GetMonster(1, 0);
            Assert.Equal(40, monster.Hp);
            Assert.NotNull(legion.GetMonster(1, 5));
            var cell = new Vector3(-3.025f, 7.825f, 0);
            // One frame in, the monster still stands over half a unit above its cell, so it slides
            // down into place over the next 30 frames rather than appearing there.
            Host.Frame();
            Assert.True(monster.LocalPosition.y > cell.y + 0.5f);
            Host.Frames(30);
            Near(cell, monster.LocalPosition);
        }

        [Fact]
        public void AFreezeMeetingAnEmptyBoardEndsAndTheLineSpawns()
        {
            // The freeze is set before the game starts; it meets an empty board on the first
            // round, so it is dropped, no skip is recorded and the line spawns.
            BattleSystem.MonsterLegion.Freeze(2);
            StartToPlayerRound();
            Assert.Empty(Calls("SkipSpawnMonsters"));
            Assert.Single(Calls("SpawnMonsters"));
            Assert.False(BattleSystem.MonsterLegion.IsFreeze());
        }

        [Fact]
        public void AReleasedGamesKillsDoNotCountTowardsTheNextGamesKillEvents()
        {
            // The freeze rune fires on every second kill; the first sword (20) kills a 20 HP monster of line 0.
            void KillOne()
            {
                var monster = BattleSystem.MonsterLegion.GetMonster(0, 0);
                Swords[0].transform.position = monster.Position;
                BattleSystem.FightingRule.HitUnit(Swords[0], monster.Collider);
            }

            StartToPlayerRound();
            RunLua("LuaBattle.AddRune(4006, 1, 0, 0, 0, 0)");
            // One kill, then a stop and a fresh start with the rune added again: if the first
            // game's kill still counted, the next kill would be the second and fire the freeze.
            KillOne();
            RunLua("LuaBattle.GameStop()");
            BattleScene.StartGame();
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            RunLua("LuaBattle.AddRune(4006, 1, 0, 0, 0, 0)");
            KillOne();
            Host.Frames(5);
            Assert.False(BattleSystem.MonsterLegion.IsFreeze());
        }

        [Fact]
        public void ALineWithAnUnknownMonsterIsLoggedAndLuaGoesOn()
        {
            StartToPlayerRound();
            object[] result = null;
            // The 999 entry fails inside SpawnNewLine, yet the chunk's own return value still
            // comes back, and the failure shows only as logged text.
            var log = CaptureLog(() => result = RunLua("LuaBattle.SpawnNewLine(101, 10, 999, 10, 0, 0, 0, 0, 0, 0, 0, 0) return 'on'"));
            Assert.Equal(new object[] { "on" }, result);
            Assert.Contains("Error: ", log);
            // The known monster before the bad one spawned.
            Assert.Equal(4, LuaBattle.GetMonsterCount());
        }

        [Fact]
        public void TheLoaderCompletesOnTheNextFrameWithTheAssetOrNullAndEffectsAtOnce()
        {
            // Both loads start before any frame runs, so both are pending together; one frame
            // later each has finished, the missing one with a null value and a logged path.
            var sword = Loader.LoadSword("Sword01", null);
            YieldResult<Sword> missing = null;
            var log = CaptureLog(() => missing = Loader.LoadSword("Missing", null));
            Assert.True(sword.keepWaiting && missing.keepWaiting);
            Host.Frame();
            Assert.False(sword.keepWaiting || missing.keepWaiting);
            Assert.Equal("Sword01", sword.Value.name);
            Assert.Null(missing.Value);
            Assert.Contains("Asset not found: battle/Sword/Missing (Sword)", log);
            Assert.False(Loader.LoadEffect("Effect/hit", null).keepWaiting);
        }

        [Fact]
        public void AimingStartsOnlyOnceTheFingerIsWithinTheLaunchRange()
        {
            StartToPlayerRound();
            BattleSystem.OnRuneCompleted();
            var line = BattleSystem.Controller.GetComponentsInChildren<LineRenderer>()[1];
            // (10, 250) is world (-3.5, -3.9): 87 degrees from up, past the 70 of the range.
            InputFeed.Touch(new Vector2(10, 250), true);
            Host.Frames(2);
            Assert.False(line.enabled);
            // (160, 640) is world (-2, 0); from the emit point (0, -4.1) that is about 26 degrees
            // from up, inside the range.
            InputFeed.Touch(new Vector2(160, 640), true);
            Host.Frame();
            Assert.True(line.enabled);
        }
    }
}
