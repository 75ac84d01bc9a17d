using System.Collections.Generic;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Reorder
{
    /// <summary>
    /// Packs the units toward the back lanes, back units first and left to right, so the front
    /// lanes are cleared. A unit that fits nowhere keeps its cell.
    /// </summary>
    public class ReviveReorder : IReorderRule
    {
        private readonly List<Unit> _units = new List<Unit>();
        private readonly List<Vector2Int> _slots = new List<Vector2Int>();

        public void Reorder(UnitBoard board)
        {
            foreach (var unit in board.AllUnits()) _units.Add(unit);
            _units.Sort((a, b) => a.Line != b.Line ? b.Line.CompareTo(a.Line) : a.Column.CompareTo(b.Column));
            foreach (var unit in _units) board.Remove(unit);
            board.FindEmptyCells(_slots);
            foreach (var unit in _units)
            {
                var index = _slots.FindIndex(s => board.Fits(s.y, s.x, unit.Size));
                if (index < 0) board.Add(unit, unit.Line, unit.Column);
                else board.Add(unit, _slots[index].y, _slots[index].x);
            }
            _units.Clear();
            _slots.Clear();
        }
    }
}
