/*
 * A static hub that wires the battle scene together and moves it through its lifecycle. Initial
 * finds the scene's components, factories and Lua proxy, and must run before any other call.
 * GameInit, then GameStart, then the round, spawn and emit callbacks drive the fight; GameOver or
 * GameRevive follow, and GameRelease ends it. The _initialized, _battleEntered and _battleStarted
 * flags gate these calls, so out-of-order calls are ignored or rejected. Most events are passed on
 * to the Lua proxy through null-conditional calls. SelectMonsterUnit stores a one-shot callback
 * that OnMonsterSelected consumes when the player clicks a selectable unit.
 */
using System;
using UnityEngine;
using ImmortalSword.Media;
using ImmortalSword.Battle.Config;
using ImmortalSword.Battle.Damage;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Enemy.Prop;
using ImmortalSword.Battle.Enemy.Reorder;
using ImmortalSword.Battle.Player;
using ImmortalSword.Battle.Player.Rune;
using ImmortalSword.Battle.Buff;
using ImmortalSword.Data;
using ImmortalSword.XLua;
using ImmortalSword.XLua.Data;
using ImmortalSword.XLua.Interface;


namespace ImmortalSword.Battle
{
    public static class BattleSystem
    {
        // 战斗音乐
        private const uint OutsideBattleMusic = 100001u;
        /// <summary>
        /// Played by GameStart once the opening monster round has begun.
        /// </summary>
        private const uint InsideBattleMusic = 100002u;


        // 通过命令调用的委托
        private static Func<StageInfo> _getStageInfo;
        // 玩家选中时的回调
        private static Action<Unit> _selectResponse;


        // 主相机
        public static Camera Camera { get; private set; }
        // 主相机震动效果
        public static CameraShake CameraShake { get; private set; }
        // 战斗选项
        public static BattleArgs Args { get; private set; }
        // 战斗控制器
        public static Controller Controller { get; private set; }
        // 季节控制器
        public static SeasonController SeasonController { get; private set; }
        // 时间控制器
        public static TimeController TimeController { get; private set; }
        // 怪物工厂
        public static MonsterFactory MonsterFactory => _factoryCluster.Monster;
        // 飞剑工厂
        public static SwordFactory SwordFactory => _factoryCluster.Sword;
        // 伤害工厂
        public static DamageFactory DamageFactory => _factoryCluster.Damage;
        // 道具工厂
        public static PropFactory PropFactory => _factoryCluster.Prop;
        // 符文工厂
        public static RuneFactory RuneFactory => _factoryCluster.Rune;
        // Buff工厂
        public static BuffFactory BuffFactory => _factoryCluster.Buff;
        // 怪物群
        public static MonsterLegion MonsterLegion { get; private set; }
        // 剑仙
        public static Immortal Immortal { get; private set; }
        // 战斗规则
        public static FightingRule FightingRule { get; private set; }
        // 表现层
        public static Transform EffectLayer { get; private set; }

        /// <summary>
        /// The six factory properties read through this field, so they throw a
        /// NullReferenceException until Initial has found the cluster.
        /// </summary>
        private static FactoryCluster _factoryCluster;
        /// <summary>
        /// Fetched once and kept across later Initial calls; calls through `?.` are skipped while
        /// it is null, but OnRuneCasted calls it directly.
        /// </summary>
        private static IBattleProxy _luaProxy;

        // 怪物重排
        private static ReviveReorder _reviveReorder;
        /// <summary>
        /// The reorder strategy that RandomMove hands to MonsterLegion.Reorder.
        /// </summary>
        private static RandomMove _randomMove;

        // 战斗初始化标记
        private static bool _initialized = false;
        // 战斗入口标记
        private static bool _battleEntered = false;
        // 战斗开始标记 
        private static bool _battleStarted = false;
        // 瞄准超时
        private static uint _readyAimTimeout = 0;


        // 战斗初始化
        public static void Initial()
        {
            Camera = Camera.main;

            _reviveReorder = new ReviveReorder();
            _randomMove = new RandomMove();

            // FindObjectOfType returns null when no such component exists; Controller and
            // TimeController are dereferenced right away, so both must be present in the scene.
            Args = UnityEngine.Object.FindObjectOfType<BattleArgs>();
            CameraShake = UnityEngine.Object.FindObjectOfType<CameraShake>();
            _factoryCluster = UnityEngine.Object.FindObjectOfType<FactoryCluster>();

            Controller = UnityEngine.Object.FindObjectOfType<Controller>();
            // Clicks reported by the controller reach OnMonsterSelected, which serves
            // SelectMonsterUnit requests.
            Controller.OnSelectUnit += OnMonsterSelected;

            SeasonController = UnityEngine.Object.FindObjectOfType<SeasonController>();
            TimeController = UnityEngine.Object.FindObjectOfType<TimeController>();
            TimeController.Initialize();

            MonsterLegion = UnityEngine.Object.FindObjectOfType<MonsterLegion>();
            Immortal = UnityEngine.Object.FindObjectOfType<Immortal>();
            // Depends on MonsterLegion having been found on the line above.
            FightingRule = new FightingRule(MonsterLegion);
            // Requires an object tagged EffectLayer; if none exists the lookup returns null and
            // reading .transform throws.
            EffectLayer = GameObject.FindGameObjectWithTag("EffectLayer").transform;

            // 建议创建时机提前，避免Lua代码有些逻辑赋值时丢失
            if (_luaProxy == null)
            {
                _luaProxy = LuaInterfaceHelper.GetBattleProxy();
            }
            // The proxy's own Initial runs on every battle initialisation, even when the proxy
            // object is reused.
            _luaProxy?.Initial();

            // Looked up from a Lua path here but called only in GameInit, which fills
            // Repository.StageInfo with the result.
            _getStageInfo = LuaHelper.GetInPath<Func<StageInfo>>("CSharpProxy.DataProxy.GetStageInfo");

            // Read only by OnLogout, which does nothing until this is set.
            _initialized = true;
        }


        // 登录游戏
        public static void OnLogin()
        {
        }


        // 登出游戏
        public static void OnLogout()
        {
            if (!_initialized)
            {
                return;
            }

            // An entered battle is released first, so logout during a fight leaves no live round
            // state.
            if (_battleEntered)
            {
                GameRelease();
            }

            Immortal.Release();
            Audio.StopMusic();
        }


        // 初始化
        public static void GameInit()
        {
            // A second GameInit is rejected until GameRelease clears this flag.
            if (_battleEntered)
            {
                throw new Exception("Battle is already started");
            }

            // Stage data is stored before any component's OnGameInit runs.
            Repository.StageInfo = _getStageInfo();
            Controller.OnGameInit();
            MonsterLegion.OnGameInit();
            Immortal.OnGameInit();
            _luaProxy?.OnGameInit();

            _battleEntered = true;
        }


        // 开场
        public static void GameStart()
        {
            // Set first so that MonsterRoundStart below passes its guard and calls
            // MonsterLegion.OnRoundStart.
            _battleStarted = true;
            Controller.OnGameStart();
            Immortal.OnGameStart();
            MonsterLegion.OnGameStart();
            _luaProxy?.OnGameStart();

            // The battle opens with the monster round, not the player round.
            MonsterRoundStart();
            Audio.PlayMusic(InsideBattleMusic);
        }


        // 玩家回合开始
        public static void PlayerRoundStart()
        {
            // Ignored before GameStart and after GameOver or GameRelease, until GameRevive sets
            // the flag again.
            if (!_battleStarted) return;

            // 判定剑圈
            FightingRule.OnRoundOver();
            Immortal.OnRoundStart();

            TimeController.OnRoundStart();
            _luaProxy?.OnPlayerRoundStart();

            // While a monster selection is pending, aiming is not readied, so the two modes do not
            // compete for input.
            if (!Controller.InSelecting)
            {
                // 瞄准
                Controller.ReadyAim();
            }

            // 开火倒计时 + 环绕动作
            Immortal.ReadyAnimAndEmit();
        }


        // 敌方回合开始
        public static void MonsterRoundStart()
        {
            // The time controller is told about the round even when the battle is not running;
            // only the legion call is gated.
            TimeController.OnRoundStart();
            if (!_battleStarted) return;

            MonsterLegion.OnRoundStart();
        }


        // 开火倒计时完成
        public static void EmitStart()
        {
            TimeController.OnEmitStart();
            _luaProxy?.OnEmitStart();
        }


        // 下落怪物
        public static void SpawnMonsters()
        {
            if (!_battleStarted) return;

            // If the legion unfreezes, Lua gets the tail line's layout to spawn from; otherwise
            // Lua is told to skip and the player round begins at once.
            if (MonsterLegion.Unfreeze())
            {
                MonsterLegion.TailLineInfo(
                    out var leader,
                    out var count,
                    out var beginLine,
                    out var beginRow,
                    out var endLine,
                    out var endRow,
                    out var floor,
                    out var middle);

                _luaProxy?.SpawnMonsters(leader, count, beginLine, beginRow, endLine, endRow, floor, middle);
            }
            else
            {
                _luaProxy?.SkipSpawnMonsters();
                PlayerRoundStart();
            }

            // Runs after either branch, so an empty legion ends the battle as a win even after
            // PlayerRoundStart has just run.
            if (MonsterLegion.MonsterCount == 0)
            {
                GameOver(true);
            }
        }


        // 怪物冲刺
        public static void LegionSprint()
        {
            if (!_battleStarted) return;

            // A frozen legion does not sprint.
            if (!MonsterLegion.IsFreeze())
            {
                MonsterLegion.Sprint();
            }
        }


        // 敌军预警变化
        public static void OnAlertChanged(bool value)
        {
            _luaProxy?.OnAlertChanged(value);
        }


        // Buff启用
        public static void OnBuffEnable(int buff, int round, Vector3 position)
        {
            _luaProxy?.OnBuffEnable(buff, round, position);
        }


        // Buff关闭
        public static void OnBuffDisable(int buff)
        {
            _luaProxy?.OnBuffDisable(buff);
        }


        public static void OnAddSword()
        {
            _luaProxy?.OnAddSword();
        }


        public static void OnSplitSword()
        {
            _luaProxy?.OnSplitSword();
        }


        // 命中Unit
        public static void OnHitUnit(UnitType type)
        {
            _luaProxy?.OnHitUnit((int)type);
        }


        // 怪物被击杀
        public static void OnMonsterDead(MonsterUnit monster, int remains, bool playerKill)
        {
            // When the dead monster was the last one (remains 0), the Immortal's RecycleAll runs
            // before Lua hears about the death.
            if (remains == 0)
            {
                Immortal.RecycleAll();
            }

            // Lua receives the death position in screen coordinates of the main camera, as x and
            // y.
            var pos = Camera.WorldToScreenPoint(monster.Position);
            _luaProxy?.OnMonsterDead(monster.CommonId, pos.x, pos.y, playerKill, monster.HasRedPacket);
        }


        // 怪物Retreat
        public static void OnLegionRetreat(int lines)
        {
            _luaProxy?.OnLegionRetreat(lines);
        }


        /// <summary>
        /// 选择怪物
        /// </summary>
        /// <param name="typeMask">怪物类型蒙层</param>
        /// <param name="selectResponse">选中响应</param>
        public static bool SelectMonsterUnit(int typeMask, Action<Unit> selectResponse)
        {
            // If no unit matches the mask, nothing changes and the caller gets false.
            if (!MonsterLegion.MarkSelectable(typeMask))
            {
                return false;
            }

            // Replaces any earlier pending callback; only the latest request is served.
            _selectResponse = selectResponse;
            Controller.ReadySelect();

            return true;
        }


        /// <summary>
        /// Only called by Controller.OnSelectUnit. Clicks on colliders that map to no unit, or to a
        /// unit not marked selectable, are ignored and leave the selection pending.
        /// </summary>
        private static void OnMonsterSelected(Collider2D collider2d)
        {
            var unit = MonsterLegion.GetUnit(collider2d);
            if (unit == null || !unit.Selectable)
            {
                return;
            }

            _selectResponse?.Invoke(unit);
            // The callback fires at most once per request, and the selectable marks are cleared
            // after it runs.
            _selectResponse = null;
            MonsterLegion.ClearSelectable();
        }


        // 符文激活
        public static void OnRuneCasted(uint id)
        {
            // The controller stays disabled while the rune plays; OnRuneCompleted is where aiming
            // is readied again.
            Controller.Disable();
            _luaProxy.OnRuneCasted(id);
        }


        /// <summary>
        /// With monsters left, aiming is offered again only while the Immortal can still emit; with
        /// none left, play moves straight to the monster round.
        /// </summary>
        public static void OnRuneCompleted()
        {
            if (MonsterLegion.MonsterCount > 0)
            {
                // After the hero's own launch there is no shot left to aim this round.
                if (Immortal.EmitEnable)
                {
                    Controller.ReadyAim();
                }
            }
            else
            {
                MonsterRoundStart();
            }
        }


        public static void RandomMove()
        {
            MonsterLegion.Reorder(_randomMove);
        }


        // 游戏结束
        public static void GameOver(bool win)
        {
            UnityEngine.Debug.Log($"GameOver, win = {win}");

            // Cleared first, so round, spawn and sprint calls become no-ops until GameRevive.
            _battleStarted = false;
            Controller.OnGameOver();
            MonsterLegion.OnGameOver();
            Immortal.OnGameOver();

            // Lua gets the win as 1 or 0, plus the surviving lines, rows and count.
            MonsterLegion.CountMonsterAlive(out int aliveLines, out int totalRows, out int totalCount);
            _luaProxy?.OnGameOver(win ? 1 : 0, aliveLines, totalRows, totalCount);

            AudioUtils.PlayGameOver(win);
        }


        // 游戏复活
        public static void GameRevive()
        {
            UnityEngine.Debug.Log("GameRevive");

            // Restores the running flag and notifies only the controller and legion; the Immortal
            // and the Lua proxy are not told.
            _battleStarted = true;
            Controller.OnGameRevive();
            MonsterLegion.OnGameRevive();
        }


        // 怪物HP更新
        public static void OnUpdateMonsterHp(int value)
        {
            _luaProxy?.OnMonsterUpdateHp(value);
        }


        // 增加战场怪物HP总量
        public static void AddSpawnMonsterHp(int hp)
        {
            // Both the maximum and the current total grow by the same amount.
            _luaProxy?.AddMaxTotalHp(hp);
            _luaProxy?.AddTotalHp(hp);
        }


        // 释放
        public static void GameRelease()
        {
            // Clearing both flags lets GameInit run again for a new battle.
            _battleStarted = false;
            _battleEntered = false;

            Controller.OnGameRelease();
            FightingRule.OnGameRelease();
            TimeController.OnGameRelease();
            MonsterLegion.OnGameRelease();
            Immortal.OnGameRelease();
            _luaProxy?.OnGameRelease();

            // 停止特效
            Effect.StopAll();

            // Leaves the boss night, if one is active, so the next battle does not start at night.
            if (SeasonController.IsNight)
            {
                SeasonController.ExitBossNight();
            }
        }


        // 游戏暂停
        public static void GamePause()
        {
            // Time always pauses; the controller is paused only while a battle is running, and
            // GameResume mirrors this.
            TimeController.OnGamePause();
            if (_battleStarted)
            {
                Controller.OnGamePause();
            }
        }


        // 游戏恢复
        public static void GameResume()
        {
            TimeController.OnGameResume();
            if (_battleStarted)
            {
                Controller.OnGameResume();
            }
        }


        /// <summary>
        /// Forwards the time scale to the time controller without checking battle state.
        /// </summary>
        public static void SetTimeConfig(float gameTimeScale)
        {
            TimeController.SetTimeConfig(gameTimeScale);
        }
    }
}
