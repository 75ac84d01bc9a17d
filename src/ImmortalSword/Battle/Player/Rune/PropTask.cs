/*
 * Each round, spawns units with the entity's Target value into random empty legion slots. The
 * count is limited by how many spawns are still alive and by a total spawn budget, and each
 * spawned unit's death frees room for a later round.
 */
using System;
using System.Collections.Generic;
using ImmortalSword.Battle.Enemy;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    public class PropTask : RuneTask
    {
        private readonly List<Vector2Int> _emptySlots;
        private readonly Action<Unit> _onUnitDead;
        private int _propCounter;
        private int _spawnCounter;
        public PropTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            _emptySlots = new List<Vector2Int>();
            _onUnitDead = OnUnitDead;
            _propCounter = 0;
            _spawnCounter = 0;
        }

        protected override void RoundPassiveTask()
        {
            // Remaining budget: TriggerTimes minus every spawn made so far, dead or alive.
            var round = Info.TriggerTimes - _spawnCounter;
            if (round <= 0)
                return;
            
            var target = (uint)Entity.Target;
            var matrix = BattleSystem.MonsterLegion;
            matrix.FindEmptySlots(_emptySlots);
            
            // Argument caps live spawns; with Argument 3, one alive, 2 budget left and 4 empty
            // slots, count is 2.
            var maxSpawn = Math.Min(Info.Argument - _propCounter, round);
            var emptyCount = _emptySlots.Count;
            
            var count = Math.Min(maxSpawn, emptyCount);
            for (var i = 0; i < count; ++i)
            {
                // The picked slot is overwritten by the last unused entry and emptyCount shrinks,
                // so no slot is used twice.
                var randomIndex = UnityEngine.Random.Range(0, emptyCount);
                var slot = _emptySlots[randomIndex];
                _emptySlots[randomIndex] = _emptySlots[emptyCount - 1];
                var unit = matrix.SpawnOne(target, 0, slot.y, slot.x, false);
                unit.OnDead += _onUnitDead;
                --emptyCount;
                ++_propCounter;
                ++_spawnCounter;
            }
            _emptySlots.Clear();
        }

        private void OnUnitDead(Unit unit)
        {
            unit.OnDead -= _onUnitDead;
            --_propCounter;
        }
    }
}
