using UnityEngine;
using XLua;

namespace ImmortalSword.XLua.Interface
{
    /// <summary>
    /// The battle's calls into Lua: implemented by the generated bridge over the table
    /// CSharpProxy.BattleProxy, whose functions are called as methods (with self).
    /// </summary>
    [CSharpCallLua]
    public interface IBattleProxy
    {
        void Initial();
        void Release();
        void OnGameInit();
        void OnGameStart();
        void OnPlayerRoundStart();
        void SpawnMonsters(int nextLn, int tailLn, int col0, int col1, int col2, int col3, int col4, int col5);
        void SkipSpawnMonsters();
        void OnAlertChanged(bool value);
        void OnGameOver(int win, int normal, int elite, int high);
        void OnGameRelease();
        void OnHitUnit(int type);
        void OnMonsterUpdateHp(int value);
        void OnMonsterDead(uint id, float x, float y, bool playerKill, bool dropRedPacket);
        void OnLegionRetreat(int lines);
        void OnAddSword();
        void OnSplitSword();
        void OnEmitStart();
        void OnRuneCasted(uint id);
        void OnBuffEnable(int buff, int round, Vector3 position);
        void OnBuffDisable(int buff);
        void AddMaxTotalHp(int hp);
        void AddTotalHp(int hp);
    }
}
