/*
 * Runs the battle loop end to end on the scene BattleWorld loads, from boot through rounds, sword
 * flights, hits, kills, game over, revive, pause and restart, and LuaBattle's queries, commands
 * and graphics switches. Most tests call StartToPlayerRound first, then drive frames with Host and
 * RunUntil and judge by scene objects and by the ordered BattleProxy calls Lua recorded.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using ImmortalSword.Battle;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Player;
using ImmortalSword.LuaApi;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class BattleTests : BattleWorld
    {
        [Fact]
        public void TheSceneBootsFindingItsPartsFittingTheCameraAndPlacingItsObjects()
        {
            Assert.True(BattleSystem.Args != null && GameObject.Find("BattleArgs(Clone)") != null);
            Assert.Same(Object.FindObjectOfType<MonsterLegion>(), BattleSystem.MonsterLegion);
            Assert.Same(GameObject.FindGameObjectWithTag("EffectLayer").transform, BattleSystem.EffectLayer);
            // Initial is recorded because BattleWorld wraps the proxy before loading the scene;
            // nothing else is called until a game starts.
            Assert.Equal(new[] { "Initial" }, AllCalls());
            // 6.4 is half the view's height in world units: 12.8 units over 1280 pixels gives the
            // 100 pixels a unit behind the screen positions Lua reports.
            Assert.Equal(6.4f, Camera.main.orthographicSize, 4);

            Near(new Vector3(-4.1f, 0, 0), GameObject.Find("LeftWall").transform.position);
            Near(new Vector3(4.1f, 0, 0), GameObject.Find("RightWall").transform.position);
            Near(new Vector3(0, -6.7f, 0), GameObject.Find("Recycle").transform.position);
            Assert.Null(GameObject.Find("Recycle").GetComponent<SceneAdapt>());
            Near(new Vector3(0, -4.9f, 0), BattleSystem.Immortal.transform.position);
            Near(new Vector3(-3.575f, 6.4f, 0), GameObject.Find("TopWall").transform.position);

            // Preheated monsters and props wait parked in their pools, out of the field.
            Host.Frames(60);
            // FindObjectOfType skips inactive objects, so null means every preheated Unit is
            // inactive.
            Assert.Null(Object.FindObjectOfType<Unit>());
        }

        [Fact]
        public void AGameRunsRoundsAndAFrozenLegionSkipsItsSpawn()
        {
            StartToPlayerRound();
            Assert.Equal(new[] { "Initial", "OnGameInit", "OnGameStart", "SpawnMonsters 0 -1 0 0 0 0 0 0", "OnPlayerRoundStart" }, AllCalls());
            Assert.Equal(3, LuaBattle.GetMonsterCount());
            var movable = BattleSystem.MonsterLegion.MovableNode;
            Near(new Vector3(0, -0.95f, 0), movable.localPosition);

            // A monster too strong to fall keeps the legion from being empty.
            RunLua("LuaBattle.SpawnOne(101, 1000, 0, 1, false)");
            // Freeze(1) costs exactly one spawn: round two records SkipSpawnMonsters instead of a
            // second SpawnMonsters, and the node has not moved.
            BattleSystem.MonsterLegion.Freeze(1);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            Assert.Equal(2, BattleSystem.Immortal.Round);
            Assert.Single(Calls("OnEmitStart"));
            Assert.Single(Calls("SkipSpawnMonsters"));
            Assert.Single(Calls("SpawnMonsters"));
            Near(new Vector3(0, -0.95f, 0), movable.localPosition);

            // The round after the freeze spawns again, with the stage's second line.
            RunUntil(() => Calls("SpawnMonsters").Length == 2);
            Assert.StartsWith("SpawnMonsters 1 0 ", Calls("SpawnMonsters")[1]);
        }

        [Fact]
        public void SwordsLaunchInTheirFanBounceAndComeBackThroughTheRecycleZoneBeforeTheNextRound()
        {
            StartToPlayerRound();
            // The 1000 HP monster outlives the volley, so the round ends with the swords' return
            // rather than a win.
            RunLua("LuaBattle.SpawnOne(101, 1000, 0, 5, false)");
            var launched = new List<Sword>();
            var directions = new List<Vector2>();
            var bounced = new HashSet<Sword>();
            var zone = new HashSet<Sword>();
            // Sampled every frame: a sword's direction is stored when it first reports Emitted, it
            // counts as bounced once its direction turns against that stored one, and it counts
            // for the zone when recycling below y -5.9.
            RunUntil(() =>
            {
                foreach (var sword in Swords)
                {
                    if (sword.Emitted && !launched.Contains(sword))
                    {
                        launched.Add(sword);
                        directions.Add(sword.Direction);
                    }
                    if (launched.Contains(sword) && Vector2.Dot(sword.Direction, directions[launched.IndexOf(sword)]) < 0)
                    {
                        bounced.Add(sword);
                    }
                    if (sword.Recycling && sword.Position.y < -5.9f)
                    {
                        zone.Add(sword);
                    }
                }
                return BattleSystem.Immortal.Round == 2;
            });

            // -70, 0 and 70 degrees from up, in launch order.
            Near(new Vector2(-0.9397f, 0.342f), directions[0]);
            // A direction at angle a from up is (sin a, cos a): sin 70 is 0.9397 and cos 70 is
            // 0.342.
            Near(new Vector2(0, 1), directions[1]);
            Near(new Vector2(0.9397f, 0.342f), directions[2]);
            Assert.Equal(3, bounced.Count);
            Assert.NotEmpty(Calls("OnHitUnit"));
            Assert.True(Effects("hit") > 0);
            Assert.NotEmpty(zone);
            Assert.All(Swords, s => Assert.False(s.Emitted || s.Recycling));
        }

        [Fact]
        public void AnArmedControllerPreviewsTheDragWithItsReflectionsCancelsOnADragDownAndFiresOnRelease()
        {
            StartToPlayerRound();
            // The hero disarms the aim and launches by itself; a finished rune arms it again.
            BattleSystem.OnRuneCompleted();
            // The first LineRenderer is left out; the next three hold the aim path's segments.
            var lines = BattleSystem.Controller.GetComponentsInChildren<LineRenderer>().Skip(1).Take(3).ToArray();

            // (160, 640) is world (-2, 0): up and to the left of the emit point (0, -4.1).
            InputFeed.Touch(new Vector2(160, 640), true);
            Host.Frame();
            Assert.All(lines, l => Assert.True(l.enabled));
            // The path starts at the emit point and each segment starts where the previous one
            // ends; the first runs left and the reflected second runs right.
            Near(new Vector3(0, -4.1f, 0), lines[0].GetPosition(0));
            Near(lines[0].GetPosition(1), lines[1].GetPosition(0));
            var first = (Vector2)(lines[0].GetPosition(1) - lines[0].GetPosition(0));
            var second = (Vector2)(lines[1].GetPosition(1) - lines[1].GetPosition(0));
            Assert.True(first.x < 0 && second.x > 0);

            // (360, 20) is world (0, -6.2), below the emit point: dragging there and releasing
            // cancels without a launch.
            InputFeed.Touch(new Vector2(360, 20), true);
            Host.Frame();
            InputFeed.Touch(new Vector2(360, 20), false);
            Host.Frame();
            Assert.All(lines, l => Assert.False(l.enabled));
            Assert.Empty(Calls("OnEmitStart"));

            // A tap back at the up-left point fires: one OnEmitStart, the aim lines hidden, a
            // sword flying within 10 frames.
            InputFeed.Tap(new Vector2(160, 640));
            Host.Frames(3);
            Assert.Single(Calls("OnEmitStart"));
            Assert.All(lines, l => Assert.False(l.enabled));
            RunUntil(() => Swords.Any(s => s.Emitted), 10);

            // The hero's own launch, pending since the round began, does not follow: one launch a round.
            var log = CaptureLog(() => Host.Frames(90));
            // The 90 frames cover the hero's pending launch, which must neither log an exception
            // nor launch again.
            Assert.DoesNotContain("Exception", log);
            Assert.Single(Calls("OnEmitStart"));
        }

        [Fact]
        public void OnceTheHeroHasLaunchedByItselfADragOnTheArmedControllerAimsNothing()
        {
            StartToPlayerRound();
            BattleSystem.OnRuneCompleted();
            RunUntil(() => Calls("OnEmitStart").Length == 1, 120);
            DragAimsNothing();
        }

        [Fact]
        public void HitsResolveByBorderTypeAndLuaHearsOfThemAndOfTheHpLost()
        {
            StartToPlayerRound();
            RunLua("for col = 1, 5, 2 do LuaBattle.SpawnOne(101, 100, 0, col, false) end");
            var legion = BattleSystem.MonsterLegion;
            var monsters = new[] { legion.GetMonster(0, 1), legion.GetMonster(0, 3), legion.GetMonster(0, 5) };
            monsters[1].SetBorderType(BorderType.Shield);
            monsters[2].SetBorderType(BorderType.WeakSpot);
            var sword = Swords[0];
            var before = AllCalls().Length;
            foreach (var monster in monsters)
            {
                // The sword touches the border on its up side, where the weak spot opens.
                sword.transform.position = monster.Position + monster.Collider.GetComponent<Border>().ViewNode.up * 0.45f;
                BattleSystem.FightingRule.HitUnit(sword, monster.Collider);
            }

            // With damage 20: the plain border takes 20 (80 left), the shield takes none (100) and
            // the weak spot doubles it to 40 (60 left).
            Assert.Equal(20, sword.Damage);
            Assert.Equal(new[] { 80, 100, 60 }, monsters.Select(m => m.Hp));
            // The shielded hit records OnHitUnit but no OnMonsterUpdateHp, since its HP did not
            // change.
            Assert.Equal(new[] { "OnHitUnit 0", "OnMonsterUpdateHp -20", "OnHitUnit 0", "OnHitUnit 0", "OnMonsterUpdateHp -40" },
                AllCalls().Skip(before));
        }

        [Fact]
        public void KilledMonstersGoBackToTheirPoolTheLastKillRecallsTheSwordsAndAnEmptyBoardWins()
        {
            // The stage keeps only its first line, so killing its three monsters empties the
            // board.
            RunLua("local stage = require('Data.Stage')[1] stage.lines = { stage.lines[1] }");
            StartToPlayerRound();
            RunUntil(() => Swords.Any(s => s.Emitted));
            var legion = BattleSystem.MonsterLegion;
            // At 100 pixels a unit and 1.1 units a column, column 0's world x -2.475 is screen x
            // 360 - 247.5 = 112.5, and each two columns add 220.
            var monsters = new[] { legion.GetMonster(0, 0), legion.GetMonster(0, 2), legion.GetMonster(0, 4) };
            var flying = Swords.First(s => s.Emitted);
            var before = AllCalls().Length;
            // Swords[0] deals 20 to monsters of 20 HP, so each hit kills; the flying sword is
            // recalled only after the third.
            foreach (var monster in monsters)
            {
                Assert.False(flying.Recycling);
                BattleSystem.FightingRule.HitUnit(Swords[0], monster.Collider);
            }

            Assert.True(flying.Recycling);
            Assert.Equal(0, LuaBattle.GetMonsterCount());
            // Screen pixels of the cells (line 0 on the top lane, columns 0, 2, 4).
            Assert.Equal(new[] { "OnMonsterDead 101 112.5 1232.5 true false", "OnMonsterDead 101 332.5 1232.5 true false",
                "OnMonsterDead 101 552.5 1232.5 true false" }, Calls("OnMonsterDead").Select(Rounded));
            // A dying monster takes no more hits.
            BattleSystem.FightingRule.HitUnit(Swords[0], monsters[0].Collider);
            // Nine calls for the three kills; the hit on the dying monster adds none.
            Assert.Equal(before + 9, AllCalls().Length);

            // After the win every monster is parented back under the factory and the controller is
            // off; OnGameOver begins with 1 here.
            RunUntil(() => Calls("OnGameOver").Length == 1);
            Assert.All(monsters, m => Assert.Same(BattleSystem.MonsterFactory.transform, m.transform.parent));
            Assert.Equal("OnGameOver 1 0 0 0", Calls("OnGameOver")[0]);
            Assert.False(BattleSystem.Controller.enabled);
        }

        [Fact]
        public void TheLegionReachingTheBottomLosesAndARevivedGameGoesOnAfterARetreat()
        {
            StartToPlayerRound();
            // Advancing 10 lines drives the legion to the bottom; the losing OnGameOver begins
            // with 0 where the win's begins with 1.
            RunLua("LuaBattle.MonsterAdvance(10)");
            RunUntil(() => Calls("OnGameOver").Length == 1);
            Assert.Equal("OnGameOver 0 3 0 0", Calls("OnGameOver")[0]);
            Assert.False(BattleSystem.Controller.enabled);

            // Revive re-enables the controller at once; the retreat of 3 then lets round two
            // start, with no second game over.
            RunLua("LuaBattle.GameRevive()");
            Assert.True(BattleSystem.Controller.enabled);
            BattleSystem.MonsterLegion.Retreat(3);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            Assert.Single(Calls("OnLegionRetreat 3"));
            Assert.Single(Calls("OnGameOver"));
        }

        [Fact]
        public void ARetreatAfterASprintStartsThePlayersRoundAgain()
        {
            StartToPlayerRound();
            // During the sprint no round starts for 30 frames; only the retreat brings the second
            // OnPlayerRoundStart.
            BattleSystem.LegionSprint();
            Host.Frames(30);
            Assert.Single(Calls("OnPlayerRoundStart"));
            BattleSystem.MonsterLegion.Retreat(1);
            Host.Frames(30);
            Assert.Equal(2, Calls("OnPlayerRoundStart").Length);
        }

        [Fact]
        public void PauseHoldsTheBattleResumeGoesOnAndStopReleasesEverythingForASecondGame()
        {
            StartToPlayerRound();
            RunUntil(() => Swords.Any(s => s.Emitted));
            var sword = Swords.First(s => s.Emitted);
            // Pause sets Time.timeScale to 0, so the flying sword holds its position; two frames
            // after resume it moves again.
            RunLua("LuaBattle.GamePause()");
            var at = sword.Position;
            Host.Frames(30);
            Assert.Equal(at, sword.Position);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(BattleSystem.Controller.enabled);
            RunLua("LuaBattle.GameResume()");
            Host.Frames(2);
            Assert.NotEqual(at, sword.Position);
            Assert.True(BattleSystem.Controller.enabled);

            // The units are copied out first, since GameStop empties the legion.
            var monsters = new List<Unit>();
            foreach (var unit in BattleSystem.MonsterLegion.GetAllUnits())
            {
                monsters.Add(unit);
            }

            RunLua("LuaBattle.GameStop()");
            // Stop releases all: an empty legion, monsters back under the factory, the sword
            // recycling, one OnGameRelease and the controller's object inactive.
            Assert.False(BattleSystem.MonsterLegion.GetAllUnits().MoveNext());
            Assert.All(monsters, m => Assert.Same(BattleSystem.MonsterFactory.transform, m.transform.parent));
            Assert.True(sword.Recycling);
            Assert.Single(Calls("OnGameRelease"));
            Assert.False(BattleSystem.Controller.gameObject.activeSelf);

            // The restarted game's first spawn matches the first game's, so the stage starts over.
            BattleScene.StartGame();
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            Assert.Equal("SpawnMonsters 0 -1 0 0 0 0 0 0", Calls("SpawnMonsters")[1]);
        }

        [Fact]
        public void LuaBattleAnswersItsQueriesAndCarriesOutItsCommands()
        {
            StartToPlayerRound();
            // No boss: the boss lines' centre, on the top edge. A two-cell unit at line 0, column 1: half a cell right
            // of the cell and half a line down.
            Assert.Equal(new[] { 360.0, 1280.0 }, Numbers("local p = LuaBattle.BossPosition() return p.x, p.y"));
            // Column 1's cell is at screen (222.5, 1232.5); half a cell right adds 55 and half a
            // line down takes 47.5, giving 277.5 and 1185.
            Assert.Equal(new[] { 277.5, 1185.0 }, Numbers("local p = LuaBattle.CellScreenPosition(0, 1, 2) return p.x, p.y"));
            Assert.Equal(new[] { 3.0, 0.0 }, Numbers("return LuaBattle.GetMonsterCount(), LuaBattle.GetBossHp()"));

            var monster = BattleSystem.MonsterLegion.GetMonster(0, 2);
            // The flag is a number, 0 or 1; a frame after reactivation the monster's scale is
            // still under 1.
            RunLua("LuaBattle.SetUnitActive(0, 2, 0)");
            Assert.False(monster.Active);
            RunLua("LuaBattle.SetUnitActive(0, 2, 1)");
            Host.Frame();
            Assert.True(monster.Active && monster.transform.localScale.x < 1);

            RunLua("LuaBattle.SetTimeConfig(2) LuaBattle.ResetMonsterLegion()");
            Assert.Equal(0, LuaBattle.GetMonsterCount());
            Near(Vector3.zero, BattleSystem.MonsterLegion.MovableNode.localPosition);
            Assert.Same(BattleSystem.MonsterFactory.transform, monster.transform.parent);
            Assert.Equal(2f, typeof(TimeController).GetField("_gameTimeScale", System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Instance).GetValue(BattleSystem.TimeController));
        }

        [Fact]
        public void TheLastLaneRaisesTheLoseAlertUnlessLuaDisabledIt()
        {
            StartToPlayerRound();
            // Advancing 8 lines brings the legion to the last lane and raises the alert, and the
            // retreat lowers it; after DisableLoseAlert the same advance raises none, leaving one
            // pair.
            RunLua("LuaBattle.MonsterAdvance(8)");
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 2);
            BattleSystem.MonsterLegion.Retreat(8);
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 3);
            RunLua("LuaBattle.DisableLoseAlert() LuaBattle.MonsterAdvance(8)");
            RunUntil(() => Calls("OnPlayerRoundStart").Length == 4);
            Assert.Equal(new[] { "OnAlertChanged true", "OnAlertChanged false" }, Calls("OnAlertChanged"));
        }

        [Fact]
        public void GraphicsSwitchesFromLuaDropHitAndDeathEffectsAndTheShake()
        {
            // The switches are set before the game starts; the camera position taken now shows any
            // shake.
            RunLua("LuaBattle.SetHitEnable(false) LuaBattle.SetDeadEffectEnable(false) LuaBattle.SetShakeEnable(false)");
            var camera = Camera.main.transform.position;
            StartToPlayerRound();
            RunUntil(() => Calls("OnMonsterDead").Length > 0);
            Host.Frames(3);
            Assert.Equal(0, Effects("hit") + Effects("dead"));
            Assert.Equal(camera, Camera.main.transform.position);
        }
    }
}
