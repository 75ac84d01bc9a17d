using System.Collections.Generic;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Reorder
{
    /// <summary>
    /// Packs the units toward the back lanes, back units first and left to right, so the front
    /// lanes are cleared. If one unit fits nowhere, every unit keeps its cell.
    /// </summary>
    public class ReviveReorder : IReorderRule
    {
        private readonly List<Unit> _units = new List<Unit>();
        private readonly List<Vector2Int> _slots = new List<Vector2Int>();
        private readonly List<Vector2Int> _cells = new List<Vector2Int>();

        public void Reorder(UnitBoard board)
        {
            foreach (var unit in board.AllUnits()) _units.Add(unit);
            _units.Sort((a, b) => a.Line != b.Line ? b.Line.CompareTo(a.Line) : a.Column.CompareTo(b.Column));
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
                var index = _slots.FindIndex(s => board.Fits(s.y, s.x, unit.Size));
                placed = index >= 0;
                if (placed) board.Add(unit, _slots[index].y, _slots[index].x);
            }
            // Putting a unit back in its old cell could overlap one already moved there.
            if (!placed)
            {
                foreach (var unit in _units) board.Remove(unit);
                for (var i = 0; i < _units.Count; i++) board.Add(_units[i], _cells[i].y, _cells[i].x);
            }
            _units.Clear();
            _slots.Clear();
            _cells.Clear();
        }
    }
}
