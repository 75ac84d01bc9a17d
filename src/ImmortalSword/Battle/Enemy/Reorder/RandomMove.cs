using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ImmortalSword.Battle.Enemy.Reorder
{
    /// <summary>
    /// Moves every unit to a random free cell of the visible lanes, never in front of the current
    /// front line. If one unit fits nowhere, every unit keeps its cell.
    /// </summary>
    public class RandomMove : IReorderRule
    {
        private readonly List<Unit> _units = new List<Unit>();
        private readonly List<Vector2Int> _slots = new List<Vector2Int>();
        private readonly List<Vector2Int> _cells = new List<Vector2Int>();

        public void Reorder(UnitBoard board)
        {
            var front = int.MaxValue;
            foreach (var unit in board.AllUnits())
            {
                _units.Add(unit);
                front = Math.Min(front, unit.Line - unit.Size + 1);
            }
            // Random placing order, so no unit is favoured by its position in the list.
            for (var i = _units.Count - 1; i > 0; i--)
            {
                var k = Random.Range(0, i + 1);
                (_units[i], _units[k]) = (_units[k], _units[i]);
            }
            foreach (var unit in _units)
            {
                _cells.Add(new Vector2Int(unit.Column, unit.Line));
                board.Remove(unit);
            }
            board.FindEmptyCells(_slots);
            var placed = true;
            for (var u = 0; u < _units.Count && placed; u++)
            {
                var unit = _units[u];
                var start = _slots.Count > 0 ? Random.Range(0, _slots.Count) : 0;
                placed = false;
                for (var i = 0; i < _slots.Count && !placed; i++)
                {
                    var slot = _slots[(start + i) % _slots.Count];
                    // The unit's front tip, not only its anchor, stays behind the front line.
                    placed = slot.y - unit.Size + 1 >= front && board.Fits(slot.y, slot.x, unit.Size);
                    if (placed) board.Add(unit, slot.y, slot.x);
                }
            }
            // Putting a unit back in its old cell could overlap one already moved there.
            if (!placed) Restore(board);
            _units.Clear();
            _slots.Clear();
            _cells.Clear();
        }

        private void Restore(UnitBoard board)
        {
            foreach (var unit in _units) board.Remove(unit);
            for (var i = 0; i < _units.Count; i++) board.Add(_units[i], _cells[i].y, _cells[i].x);
        }
    }
}
