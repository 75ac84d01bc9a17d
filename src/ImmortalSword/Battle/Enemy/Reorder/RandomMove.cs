using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ImmortalSword.Battle.Enemy.Reorder
{
    /// <summary>
    /// Moves every unit to a random free cell of the visible lanes, never in front of the current
    /// front line. A unit that fits nowhere keeps its cell.
    /// </summary>
    public class RandomMove : IReorderRule
    {
        private readonly List<Unit> _units = new List<Unit>();
        private readonly List<Vector2Int> _slots = new List<Vector2Int>();

        public void Reorder(UnitBoard board)
        {
            var front = int.MaxValue;
            foreach (var unit in board.AllUnits())
            {
                _units.Add(unit);
                front = Math.Min(front, unit.Line - unit.Size + 1);
            }
            foreach (var unit in _units) board.Remove(unit);
            board.FindEmptyCells(_slots);
            _slots.RemoveAll(s => s.y < front);
            // Random placing order, so no unit is favoured by its position in the list.
            for (var i = _units.Count - 1; i > 0; i--)
            {
                var k = Random.Range(0, i + 1);
                (_units[i], _units[k]) = (_units[k], _units[i]);
            }
            foreach (var unit in _units)
            {
                var start = _slots.Count > 0 ? Random.Range(0, _slots.Count) : 0;
                var placed = false;
                for (var i = 0; i < _slots.Count && !placed; i++)
                {
                    var slot = _slots[(start + i) % _slots.Count];
                    placed = board.Fits(slot.y, slot.x, unit.Size);
                    if (placed) board.Add(unit, slot.y, slot.x);
                }
                if (!placed) board.Add(unit, unit.Line, unit.Column);
            }
            _units.Clear();
            _slots.Clear();
        }
    }
}
