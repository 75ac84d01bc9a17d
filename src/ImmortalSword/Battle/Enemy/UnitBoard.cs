using System;
using System.Collections.Generic;
using ImmortalSword.Battle.Config;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ImmortalSword.Battle.Enemy
{
    /// <summary>
    /// The legion's logical board. Legion lines (ln) belong to the movable node and keep their
    /// index while it moves; ln - 1 is the line in front (one cell lower). Board lines are fixed
    /// lanes: BoardLine(ln) = MaxLines - MovedLines + ln, 0 being the last lane before the
    /// terminus and MaxLines the hidden spawn line. Odd lines sit half a cell left of even ones.
    /// A unit of size s is a downward triangle anchored at its back-left cell: s cells on its
    /// line, s - 1 on the line in front, and so on.
    /// </summary>
    public class UnitBoard
    {
        private readonly SceneConfig _cfg;
        private readonly Dictionary<int, Unit[]> _lines;
        private readonly List<Unit> _units;
        private readonly List<Vector2Int> _shape;
        private int _bossLines;

        public UnitBoard(SceneConfig cfg)
        {
            _cfg = cfg;
            _lines = new Dictionary<int, Unit[]>();
            _units = new List<Unit>();
            _shape = new List<Vector2Int>();
        }

        public Vector2 CellSize => _cfg.CellSize;
        public Vector2 Origin => _cfg.Origin;
        public int MaxLines => _cfg.EnemyLines;
        public int MovedLines { get; private set; }

        /// <summary>Local offset of the movable node: one cell down per advanced line.</summary>
        public Vector3 Position => new Vector3(0f, -MovedLines * CellSize.y, 0f);

        private int Columns => _cfg.MatrixSize.x;

        /// <summary>Legion line now on the spawn lane, which is the lowest boss line in a boss fight.</summary>
        private int SpawnLine => MovedLines - _bossLines;

        public int UnitTail
        {
            get
            {
                if (_units.Count == 0) return SpawnLine - 1;
                var tail = int.MinValue;
                foreach (var unit in _units) tail = Math.Max(tail, unit.Line);
                return tail;
            }
        }

        public int NewLine => Math.Max(SpawnLine, UnitTail + 1);

        /// <summary>The first line behind the tail, which may lie in front of the spawn line.</summary>
        public int BrokenLine => UnitTail + 1;

        /// <summary>Front line of the props (int.MaxValue when there is none).</summary>
        public int PropHead => FrontLine(false);

        public bool PropReachTerminus => PropHead != int.MaxValue && BoardLine(PropHead) < 0;

        /// <summary>Lines the front monster has come down from the spawn line.</summary>
        public int MonsterAdvanceLines
        {
            get
            {
                var front = FrontLine(true);
                return front == int.MaxValue ? 0 : MaxLines - BoardLine(front);
            }
        }

        public bool MonsterReachTerminus => MonsterAdvanceLines > MaxLines;

        public Vector2 BossCenter => new Vector2(CenterX, Origin.y - CellSize.y * (0.5f + (_bossLines + 1) * 0.5f));

        private float CenterX => Origin.x + (Columns + 0.5f) * 0.5f * CellSize.x;

        public static int LineOdevity(int ln) => ln & 1;

        public void Reset()
        {
            MovedLines = 0;
            _bossLines = 0;
            _lines.Clear();
            _units.Clear();
        }

        public void SetBossLines(int lines)
        {
            _bossLines = lines;
        }

        public void Advance(int lines)
        {
            MovedLines += lines;
        }

        public void Retreat(int lines)
        {
            MovedLines -= lines;
        }

        private int BoardLine(int ln) => MaxLines - MovedLines + ln;

        private bool InBoard(int ln, int col) => col >= 0 && col < Columns && BoardLine(ln) >= 0;

        // ========== Geometry ==========
        private float LineY(int ln) => Origin.y - CellSize.y * 0.5f + ln * CellSize.y;

        private float CellX(int ln, int col) => Origin.x + (col + 1f - LineOdevity(ln) * 0.5f) * CellSize.x;

        /// <summary>Centre of a unit anchored at ln,col, local to the movable node.</summary>
        public Vector2 CellCenter(int ln, int col, int size)
        {
            var extra = Math.Max(size, 1) - 1;
            return new Vector2(CellX(ln, col) + extra * 0.5f * CellSize.x, LineY(ln) - extra * 0.5f * CellSize.y);
        }

        /// <summary>Centre of a cell on board line ln, local to the fixed node (world).</summary>
        public Vector2 CellGlobalCenter(int ln, int col, int size)
        {
            return CellCenter(ln - MaxLines + MovedLines, col, size) + (Vector2)Position;
        }

        public Vector3 UnitAnchor(Unit unit) => CellCenter(unit.Line, unit.Column, unit.Size);

        public Vector2 LineCenter(int ln) => new Vector2(CenterX, LineY(ln) + Position.y);

        /// <summary>The column's x on line ln, halfway down the lanes.</summary>
        public Vector2 ColumnCenter(int ln, int col)
        {
            return new Vector2(CellX(ln, col), Origin.y - CellSize.y * (0.5f + (MaxLines + 1) * 0.5f));
        }

        /// <summary>Cell under a world position; the column is clamped to the board.</summary>
        public void GetCell(Vector2 pos, out int ln, out int col)
        {
            var y = pos.y - Position.y;
            ln = Mathf.FloorToInt((y - LineY(0)) / CellSize.y + 0.5f);
            col = Mathf.FloorToInt((pos.x - Origin.x) / CellSize.x - 0.5f + LineOdevity(ln) * 0.5f);
            col = Math.Clamp(col, 0, Columns - 1);
        }

        // ========== Cells ==========
        public Unit GetUnit(int ln, int col)
        {
            if (col < 0 || col >= Columns) return null;
            return _lines.TryGetValue(ln, out var row) ? row[col] : null;
        }

        public MonsterUnit GetMonster(int ln, int col) => GetUnit(ln, col) as MonsterUnit;

        public bool IsAnchorOf(Unit unit, int ln, int col) => unit.Line == ln && unit.Column == col;

        private void SetCell(int ln, int col, Unit unit)
        {
            if (col < 0 || col >= Columns) return;
            if (!_lines.TryGetValue(ln, out var row))
            {
                if (unit == null) return;
                row = new Unit[Columns];
                _lines[ln] = row;
            }
            row[col] = unit;
        }

        // Column index of the left one of the two cells touching ln,col on the next line either way.
        private static int Adjacent(int ln, int col, int dCol) => col - LineOdevity(ln) + (dCol > 0 ? 1 : 0);

        private List<Vector2Int> Shape(int ln, int col, int size)
        {
            _shape.Clear();
            for (var width = Math.Max(size, 1); width > 0; width--)
            {
                for (var i = 0; i < width; i++) _shape.Add(new Vector2Int(col + i, ln));
                col = Adjacent(ln, col, 1);
                ln--;
            }
            return _shape;
        }

        public void Add(Unit unit, int ln, int col)
        {
            unit.Line = ln;
            unit.Column = col;
            if (!_units.Contains(unit)) _units.Add(unit);
            foreach (var cell in Shape(ln, col, unit.Size)) SetCell(cell.y, cell.x, unit);
        }

        /// <summary>
        /// Takes a unit off the board; a unit no longer on it is ignored. Every row is cleared,
        /// since a switching prop may have changed its size since it was added.
        /// </summary>
        public void Remove(Unit unit)
        {
            if (!_units.Remove(unit)) return;
            foreach (var row in _lines.Values)
            {
                for (var col = 0; col < row.Length; col++)
                {
                    if (ReferenceEquals(row[col], unit)) row[col] = null;
                }
            }
        }

        public void MoveUnit(Unit unit, int ln, int col)
        {
            Remove(unit);
            Add(unit, ln, col);
        }

        /// <summary>Whether a unit of this size anchored at ln,col lies on free board cells.</summary>
        public bool Fits(int ln, int col, int size)
        {
            foreach (var cell in Shape(ln, col, size))
            {
                if (!InBoard(cell.y, cell.x) || GetUnit(cell.y, cell.x) != null) return false;
            }
            return true;
        }

        /// <summary>Whether size cells walking from ln,col along the slant (dCol, dLn) are free.</summary>
        public bool IsSlantEmpty(int ln, int col, int dCol, int dLn, int size)
        {
            for (var i = 0; i < size; i++)
            {
                if (!InBoard(ln, col) || GetUnit(ln, col) != null) return false;
                col = Adjacent(ln, col, dCol);
                ln += dLn;
            }
            return true;
        }

        /// <summary>Free cells of the visible lanes, from the back lane forward, left to right.</summary>
        public void FindEmptyCells(ICollection<Vector2Int> results)
        {
            for (var ln = SpawnLine - 1; BoardLine(ln) >= 0; ln--)
            {
                for (var col = 0; col < Columns; col++)
                {
                    if (GetUnit(ln, col) == null) results.Add(new Vector2Int(col, ln));
                }
            }
        }

        // ========== Queries ==========
        public MatrixEnumerator AllUnits() => new MatrixEnumerator(_units.ToArray(), _units);

        // Front line of the live monsters or of the props: a unit's front is Line - Size + 1.
        private int FrontLine(bool monsters)
        {
            var front = int.MaxValue;
            foreach (var unit in _units)
            {
                var match = monsters ? unit is MonsterUnit && unit.Alive : unit is PropUnit;
                if (match) front = Math.Min(front, unit.Line - Math.Max(unit.Size, 1) + 1);
            }
            return front;
        }

        private static void AddMonster(ICollection<MonsterUnit> results, Unit unit)
        {
            if (unit is MonsterUnit monster && monster.Alive && !results.Contains(monster)) results.Add(monster);
        }

        public void GetLineMonsters(int ln, ICollection<MonsterUnit> results)
        {
            if (!_lines.TryGetValue(ln, out var row)) return;
            foreach (var unit in row) AddMonster(results, unit);
        }

        public void GetColumnMonsters(int ln, int col, ICollection<MonsterUnit> results)
        {
            if (col < 0 || col >= Columns) return;
            foreach (var row in _lines.Values) AddMonster(results, row[col]);
        }

        public IEnumerable<Unit> LineProps(int ln)
        {
            var props = new List<Unit>();
            if (!_lines.TryGetValue(ln, out var row)) return props;
            foreach (var unit in row)
            {
                if (unit is PropUnit && !props.Contains(unit)) props.Add(unit);
            }
            return props;
        }

        /// <summary>On-board cells touching a unit of this size anchored at ln,col.</summary>
        private List<Vector2Int> Neighbors(int ln, int col, int size)
        {
            var covered = new List<Vector2Int>(Shape(ln, col, size));
            var result = new List<Vector2Int>();
            foreach (var cell in covered)
            {
                TryAddNeighbor(result, covered, cell.y, cell.x - 1);
                TryAddNeighbor(result, covered, cell.y, cell.x + 1);
                for (var dLn = -1; dLn <= 1; dLn += 2)
                {
                    var left = Adjacent(cell.y, cell.x, -1);
                    TryAddNeighbor(result, covered, cell.y + dLn, left);
                    TryAddNeighbor(result, covered, cell.y + dLn, left + 1);
                }
            }
            return result;
        }

        private void TryAddNeighbor(List<Vector2Int> result, List<Vector2Int> covered, int ln, int col)
        {
            var cell = new Vector2Int(col, ln);
            if (InBoard(ln, col) && !covered.Contains(cell) && !result.Contains(cell)) result.Add(cell);
        }

        public SlotList NeighborCells(int ln, int col, int size) => new SlotList(Neighbors(ln, col, size));

        public FilledSlotList FilledNeighborCells(int ln, int col, int size)
        {
            var cells = Neighbors(ln, col, size);
            cells.RemoveAll(c => GetUnit(c.y, c.x) == null);
            return new FilledSlotList(cells);
        }

        /// <summary>Free neighbour cells in the visible lanes.</summary>
        public EmptySlotList EmptyNeighborCells(int ln, int col, int size)
        {
            var cells = Neighbors(ln, col, size);
            cells.RemoveAll(c => GetUnit(c.y, c.x) != null || c.y >= SpawnLine);
            return new EmptySlotList(cells);
        }

        public MonsterList NeighborMonsters(int ln, int col, int size)
        {
            var monsters = new List<MonsterUnit>();
            foreach (var cell in Neighbors(ln, col, size)) AddMonster(monsters, GetUnit(cell.y, cell.x));
            return new MonsterList(monsters);
        }

        /// <summary>Live monsters on the cell and along both diagonals through it, to the board edges.</summary>
        public MonsterList XMonsters(int ln, int col)
        {
            var monsters = new List<MonsterUnit>();
            AddMonster(monsters, GetUnit(ln, col));
            for (var dLn = -1; dLn <= 1; dLn += 2)
            {
                for (var dCol = -1; dCol <= 1; dCol += 2)
                {
                    // Each step moves half a column, so every walk leaves the board within 2 * Columns steps.
                    for (int l = ln, c = col; c >= 0 && c < Columns; )
                    {
                        c = Adjacent(l, c, dCol);
                        l += dLn;
                        AddMonster(monsters, GetUnit(l, c));
                    }
                }
            }
            return new MonsterList(monsters);
        }

        // ========== Nested lists ==========
        /// <summary>
        /// Walks a snapshot of the board's units, skipping any taken off the board meanwhile, so
        /// callers may kill or move units inside the loop.
        /// </summary>
        public struct MatrixEnumerator
        {
            private readonly Unit[] _snapshot;
            private readonly List<Unit> _live;
            private int _index;

            public MatrixEnumerator(Unit[] snapshot, List<Unit> live)
            {
                _snapshot = snapshot;
                _live = live;
                _index = -1;
            }

            public Unit Current => _snapshot[_index];

            public bool MoveNext()
            {
                while (++_index < _snapshot.Length)
                {
                    if (_live.Contains(_snapshot[_index])) return true;
                }
                return false;
            }

            public MatrixEnumerator GetEnumerator() => this;
        }

        /// <summary>Cells as x = column, y = line; each list is a copy owned by its caller.</summary>
        public class SlotList
        {
            private readonly List<Vector2Int> _cells;

            public SlotList(List<Vector2Int> cells)
            {
                _cells = cells;
            }

            public int Count => _cells.Count;

            public List<Vector2Int>.Enumerator GetEnumerator() => _cells.GetEnumerator();

            /// <summary>Up to n distinct cells in random order (a partial Fisher-Yates shuffle).</summary>
            public IEnumerable<Vector2Int> RandomEnumerator(int n)
            {
                n = Math.Min(n, _cells.Count);
                for (var i = 0; i < n; i++)
                {
                    var k = Random.Range(i, _cells.Count);
                    (_cells[i], _cells[k]) = (_cells[k], _cells[i]);
                    yield return _cells[i];
                }
            }
        }

        public class FilledSlotList : SlotList
        {
            public FilledSlotList(List<Vector2Int> cells) : base(cells)
            {
            }
        }

        public class EmptySlotList : SlotList
        {
            public EmptySlotList(List<Vector2Int> cells) : base(cells)
            {
            }
        }

        public class MonsterList
        {
            private readonly List<MonsterUnit> _monsters;

            public MonsterList(List<MonsterUnit> monsters)
            {
                _monsters = monsters;
            }

            public List<MonsterUnit>.Enumerator GetEnumerator() => _monsters.GetEnumerator();
        }
    }
}
