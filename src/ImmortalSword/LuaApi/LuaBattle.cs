/*
 * Exposes battle control to Lua through xLua as static methods that forward to BattleSystem and
 * the objects it holds: the monster legion, the immortal, the time and season controllers, the
 * fighting rule and the graphics config. Most methods read the current object from BattleSystem on
 * each call and return without effect, or with zero, when it is absent. Integer flags from Lua
 * become bools by comparison with zero. Screen-position queries convert world positions through
 * the main camera. Spawn calls catch and log exceptions, so a failure inside the legion returns
 * normally to the Lua caller.
 */
using System;
using ImmortalSword.Battle;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Player;
using ImmortalSword.Media;
using UnityEngine;
using XLua;

namespace ImmortalSword.LuaApi
{
    /// <summary>
    /// The xLua attribute marks the class for generated bindings, letting Lua scripts call its
    /// public static members.
    /// </summary>
    [LuaCallCSharp]
    public static class LuaBattle
    {
        public static void Initial()
        {
            BattleSystem.Initial();
        }
        
        public static void OnLogin()
        {
            BattleSystem.OnLogin();
        }
        
        public static void OnLogout()
        {
            BattleSystem.OnLogout();
        }
        
        /// <summary>
        /// Init and start are always issued together here, GameInit first, while GameStop maps to
        /// GameRelease alone.
        /// </summary>
        public static void GameStart()
        {
            BattleSystem.GameInit();
            BattleSystem.GameStart();
        }
        
        public static void GameStop()
        {
            BattleSystem.GameRelease();
        }

        /// <summary>
        /// Returns Vector2.zero when there is no legion or no camera tagged as main; otherwise the
        /// boss's world position is projected to screen pixels.
        /// </summary>
        public static Vector2 BossPosition()
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion == null) return Vector2.zero;
            var camera = Camera.main;
            if (camera == null) return Vector2.zero;
            var pos = legion.BossPosition();
            // The implicit Vector3-to-Vector2 conversion drops z, the depth from the camera,
            // keeping the pixel x and y.
            return camera.WorldToScreenPoint(pos);
        }
        
        /// <summary>
        /// Same absence rules and projection as BossPosition, applied to the legion's weak-point
        /// world position.
        /// </summary>
        public static Vector2 BossWeakPosition()
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion == null) return Vector2.zero;
            var camera = Camera.main;
            if (camera == null) return Vector2.zero;
            var pos = legion.BossWeakPosition();
            return camera.WorldToScreenPoint(pos);
        }

        /// <summary>
        /// ln, col and size go unchanged to the legion's CellPosition; the result is projected like
        /// BossPosition.
        /// </summary>
        public static Vector2 CellScreenPosition(int ln, int col, int size)
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion == null) return Vector2.zero;
            var camera = Camera.main;
            if (camera == null) return Vector2.zero;
            var pos = legion.CellPosition(ln, col, size);
            return camera.WorldToScreenPoint(pos);
        }

        public static void SetUnitActive(int ln, int col, int active)
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion == null) return;
            // Any nonzero int from Lua activates the unit, so -1 counts as active as well as 1;
            // only 0 deactivates.
            legion.SetUnitActive(ln, col, active != 0);
        }
        
        public static void RecycleSwordImmediately()
        {
            var immortal = BattleSystem.Immortal;
            // The truth test uses the type's implicit bool conversion; for Unity objects this is
            // false both for null and for destroyed objects.
            if (immortal)
                immortal.RecycleAll();
        }
        
        /// <summary>
        /// Six (col, hp) pairs are forwarded in order; an exception is logged with message and
        /// stack trace and then swallowed.
        /// </summary>
        public static void SpawnNewLine(uint col0, int hp0, uint col1, int hp1, uint col2, int hp2, uint col3, int hp3,
            uint col4, int hp4, uint col5, int hp5)
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion == null) return;
            try
            {
                legion.SpawnNewLine(col0, hp0, col1, hp1, col2, hp2, col3, hp3, col4, hp4, col5, hp5);
            }
            catch (Exception e)
            {    
                Debug.LogError(e.Message + "\n" +e.StackTrace);
            }
        }

        /// <summary>
        /// Same as SpawnNewLine, with easeLn forwarded as the first argument.
        /// </summary>
        public static void SpawnBrokenLine(int easeLn, uint col0, int hp0, uint col1, int hp1, uint col2, int hp2, uint col3, int hp3,
            uint col4, int hp4, uint col5, int hp5)
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion == null) return;
            try
            {
                legion.SpawnBrokenLine(easeLn, col0, hp0, col1, hp1, col2, hp2, col3, hp3, col4, hp4, col5, hp5);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing when there is no legion.
        /// </summary>
        public static void MonsterAdvance(int lines)
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion != null)
                legion.Advance(lines);
        }

        /// <summary>
        /// redPacket falls back to false when the argument is omitted.
        /// </summary>
        public static void SpawnOne(uint id, int hp, int ln, int col, bool redPacket = false)
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion != null)
                legion.SpawnOne(id, hp, ln, col, redPacket);
        }

        public static void SpawnBoss(uint id, int hp)
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion == null) return;
            legion.SpawnBoss(id, hp);
        }
        
        public static void SpawnFixedProps(int slot0, int slot1, int slot2)
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion == null) return;
            legion.SpawnFixedProps(slot0, slot1, slot2);
        }

        /// <summary>
        /// Any nonzero win is passed as true to GameOver.
        /// </summary>
        public static void GameOver(int win)
        {
            BattleSystem.GameOver(win != 0);
        }
        
        public static void GameRevive()
        {
            BattleSystem.GameRevive();
        }

        public static void GamePause()
        {
            BattleSystem.GamePause();
        }

        public static void GameResume()
        {
            BattleSystem.GameResume();
        }

        /// <summary>
        /// A missing legion reports 0, the same as an empty one.
        /// </summary>
        public static int GetMonsterCount() 
        {
            var legion = BattleSystem.MonsterLegion;
            return legion == null ? 0 : legion.MonsterCount;
        }
        
        /// <summary>
        /// Reports 0 when there is no legion.
        /// </summary>
        public static int GetBossHp()
        {
            var legion = BattleSystem.MonsterLegion;
            return legion == null ? 0 : legion.GetBossHp();
        }
        
        /// <summary>
        /// Uses the same truth test as the immortal checks, so nothing is reset when the legion is
        /// null.
        /// </summary>
        public static void ResetMonsterLegion()
        {
            var legion = BattleSystem.MonsterLegion;
            if (legion)
                legion.Reset();
        }

        public static void UpdateHeroModel()
        {
            var immortal = BattleSystem.Immortal;
            if (immortal)
                immortal.ChangeModel();
        }

        public static void ChangeSwords()
        {
            var immortal = BattleSystem.Immortal;
            if (immortal)
                immortal.ChangeSwords();
        }
        
        /// <summary>
        /// AddSwords and AddAndEmitUnlockSwords both end in AddUnlockSwords; they differ only in
        /// the presence check, a truth test here and a null comparison there.
        /// </summary>
        public static void AddSwords()
        {
            var immortal = BattleSystem.Immortal;
            if (immortal)
                immortal.AddUnlockSwords();
        }

        /// <summary>
        /// 增加3个符文
        /// </summary>
        /// <param name="id0">符文id</param>
        /// <param name="sword0">第几把剑</param>
        /// <param name="id1">符文id</param>
        /// <param name="sword1">第几把剑</param>
        /// <param name="id2">符文id</param>
        /// <param name="sword2">第几把剑</param>
        public static void AddRune(uint id0, int sword0, uint id1, int sword1, uint id2, int sword2)
        {
            // Returns with no rune added when there is no immortal.
            var immortal = BattleSystem.Immortal;
            if (!immortal) return;
            // A zero id leaves its pair unused. Sword numbers arrive one-based and are shifted
            // down, so sword0 = 1 targets index 0 and sword1 = 3 targets index 2.
            if(id0 > 0) immortal.AddRune(id0, sword0 - 1);
            if(id1 > 0) immortal.AddRune(id1, sword1 - 1);
            if(id2 > 0) immortal.AddRune(id2, sword2 - 1);
        }

        public static void CastRune(uint id)
        {
            var immortal = BattleSystem.Immortal;
            if (immortal)
                immortal.CastRune(id);
        }

        /// <summary>
        /// Forwards to ContinueRuneCast on the immortal.
        /// </summary>
        public static void ContinueRune()
        {
            var immortal = BattleSystem.Immortal;
            if (immortal)
                immortal.ContinueRuneCast();
        }
        
        /// <summary>
        /// The scale reaches the time controller unchanged; nothing happens when no controller
        /// exists.
        /// </summary>
        public static void SetTimeConfig(float gameTimeScale)
        {
            var controller = BattleSystem.TimeController;
            if (controller != null)
                controller.SetTimeConfig(gameTimeScale);
        }

        public static void AddAndEmitUnlockSwords()
        {
            var immortal = BattleSystem.Immortal;
            if (immortal != null)
                immortal.AddUnlockSwords();
        }

        public static void RefreshSwordsDamage()
        {
            var immortal = BattleSystem.Immortal;
            if (immortal != null)
                immortal.RefreshSwordsDamage();
        }
        
        public static void SecKillAll()
        {
            BattleSystem.MonsterLegion.SecKillAll();
        }
        
        /// <summary>
        /// Returns the legion's CanSecKillAll result.
        /// </summary>
        public static bool CanSecKill()
        {
            return BattleSystem.MonsterLegion.CanSecKillAll();
        }

        /// <summary>
        /// Tells the season controller to enter the boss night, if a controller exists.
        /// </summary>
        public static void OnEnterBoss()
        {
            var controller = BattleSystem.SeasonController;
            if(controller != null)
                controller.EnterBossNight();
        }

        /// <summary>
        /// These switches are static on SeasonController, so they need no battle instance.
        /// </summary>
        public static void SetSeasonSwitchEnable(bool enable)
        {
            SeasonController.SetSeasonSwitchEnable(enable);
        }

        public static void SetSeasonEffectEnable(bool enable)
        {
            SeasonController.SetSeasonEffectEnable(enable);
        }
        
        /// <summary>
        /// These toggles write Game.GraphicsConfig directly; EffectUtils reads HitEnable and
        /// DeadEffectEnable before playing hit and death effects.
        /// </summary>
        public static void SetHitEnable(bool enable)
        {
            Game.GraphicsConfig.HitEnable = enable;
        }
        
        public static void SetShakeEnable(bool enable)
        {
            Game.GraphicsConfig.HitShakeEnable = enable;
        }
        
        public static void SetSwordLightEnable(bool enable)
        {
            Game.GraphicsConfig.SwordLightEnable = enable;
        }
        
        public static void SetMonsterHitColorEnable(bool enable)
        {
            Game.GraphicsConfig.HitColorEnable = enable;
        }
        
        public static void SetMonsterHitBloodEnable(bool enable)
        {
            Game.GraphicsConfig.BloodEnable = enable;
        }
        
        public static void SetDeadEffectEnable(bool enable)
        {
            Game.GraphicsConfig.DeadEffectEnable = enable;
        }
        
        public static void SetBloomEffect(bool enable)
        {
            Game.GraphicsConfig.BloomEffect = enable;
        }

        public static void SetAlphaEffect(bool enable)
        {
            Game.GraphicsConfig.AlphaEffect = enable;
        }

        /// <summary>
        /// Forwards to the legion's DisableAlert when a legion exists.
        /// </summary>
        public static void DisableLoseAlert()
        {
            var mLegion = BattleSystem.MonsterLegion;
            if (mLegion != null)
                mLegion.DisableAlert();
        }

        public static void DisableRune()
        {
            var immortal = BattleSystem.Immortal;
            if (immortal != null)
                immortal.DisableRune();
        }
        
        /// <summary>
        /// Delegates to BattleSystem.RandomMove.
        /// </summary>
        public static void MonsterRandomMove()
        {
            BattleSystem.RandomMove();
        }

        public static void SetDropCoin(bool value)
        {
            // The null-conditional call skips SetDropCoin when there is no fighting rule.
            BattleSystem.FightingRule?.SetDropCoin(value);
        }
    }
}
