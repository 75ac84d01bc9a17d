/*
 * Manages the enemy side of a battle. Board units sit under a movable node that slides down the
 * field, while the boss and three fixed props sit under a fixed node that does not move. A
 * dictionary maps each collider to its unit so hits and selection can find the unit. Units enter
 * through SpawnOne, SpawnBoss or SpawnFixedProp, which subscribe death and HP handlers. Those
 * handlers unregister and recycle the unit, and may set off a one-time "sec kill" that clears the
 * few remaining normal monsters. Awake must run before Start (which needs BattleSystem.Args), then
 * OnGameInit places the prop slots and OnGameStart starts the round timer.
 */
using System;
using System.Collections.Generic;
using ImmortalSword.Battle.Config;
using ImmortalSword.Battle.Enemy.Reorder;
using ImmortalSword.Data;
using ImmortalSword.Media;
using ImmortalSword.XLua.Data;
using SelmeTix.Time;
using SelmeTix.Tween;
using SelmeTix.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ImmortalSword.Battle.Enemy
{
    public class MonsterLegion : MonoBehaviour
    {
        /// <summary>
        /// Duration passed to the ease-out tween that slides movableNode on Advance, Sprint and
        /// Retreat. Reorder does not use it.
        /// </summary>
        private const float MoveTime = 0.3f;
        /// <summary>
        /// Remembered until OnMoveComplete. Sprint skips starting the player round, and Reorder
        /// raises OnReorderComplete. Retreat reuses Advance.
        /// </summary>
        private enum MoveType { Advance, Sprint, Reorder, }
        /// <summary>
        /// Pairs a prop slot's global position with the prop now in it. Unit is null while the slot
        /// is empty.
        /// </summary>
        private struct FixedUnit
        {
            public Vector2 Slot;
            public Unit Unit;

            public FixedUnit(Vector2 slot, Unit unit)
            {
                Slot = slot;
                Unit = unit;
            }
        }

        public event Action OnAddMonsters;
        public event Action OnRound;
        public event Action OnAdvance;
        public event Action OnReorder;
        public event Action OnReorderComplete;

        /// <summary>
        /// Boss and fixed props are parented here so they stay put while movableNode, the parent of
        /// board units, is tweened.
        /// </summary>
        [SerializeField] private Transform fixedNode;
        [SerializeField] private Transform movableNode;

        /// <summary>
        /// Resized and placed from the scene's cell size in AdaptTopWall.
        /// </summary>
        [SerializeField] private BoxCollider2D topWall;

        private SceneConfig _sceneCfg;
        private MonsterConfig _monsterCfg;
        private MonsterFactory _factory;
        private UnitBoard _board;
        /// <summary>
        /// Holds every live board unit, the boss and each fixed prop. GetUnit, MarkSelectable and
        /// ClearSelectable read only this map, so each spawn path adds an entry and each death path
        /// removes it.
        /// </summary>
        private Dictionary<Collider2D, Unit> _colliderMap;
        private MonsterUnit _boss;
        private Vector3 _moveStart;
        private Vector3 _moveDest;
        private ITweenPlayer _moveTween;
        /// <summary>
        /// Raised when a MonsterUnit or the boss is added, and lowered on OnDying rather than
        /// OnDead. It therefore excludes monsters already in their dying phase.
        /// </summary>
        private int _monsterCount;
        private int _monsterHpCount;
        /// <summary>
        /// Rounds left in which Unfreeze reports the legion as still frozen.
        /// </summary>
        private int _freezeRounds;
        /// <summary>
        /// Handler delegates are built once in Awake, so every += and -= reuses the same instance
        /// instead of allocating a new one.
        /// </summary>
        private Action<Unit> _onUnitDead;
        private Action<Unit> _onBossDead;
        private Action<Unit> _onFixedPropDead;
        private Action<Unit> _onSelectFixedProp;
        private Action<int> _onMonsterHurting;
        private Action<int> _onMonsterUpdateHp;
        private Action _onMonsterReduceHP;
        private Action _onMonsterDying;
        private Action _onBossDying;
        private Action _onMoveComplete;
        private Action _delaySpawnMonsters;
        /// <summary>
        /// Spawn paths invoke this wrapper around InvokeAddMonsters rather than raising
        /// OnAddMonsters themselves.
        /// </summary>
        private FrameEvent _onAddMonsters;
        /// <summary>
        /// Three prop slots. A prop's Column holds its index here, so its death handler can clear
        /// the right slot.
        /// </summary>
        private FixedUnit[] _fixedProps;
        private MoveType _moveType;

        /// <summary>
        /// Last alert state reported to BattleSystem. UpdateAlert only reports changes from this
        /// value.
        /// </summary>
        private bool _isAlert;
        private bool _alertEnable;
        /// <summary>
        /// Limits SecKillAll to once per game. It is cleared on Start, OnGameInit and
        /// OnGameRelease.
        /// </summary>
        private bool _usedSecKill;

        /// <summary>
        /// Interval handle from Timer.SetInterval. IsGameRunning treats zero as no round timer,
        /// meaning the game is not running.
        /// </summary>
        private uint _roundTimer;

        public int MonsterCount => _monsterCount;
        public bool HasBoss => _boss != null;
        public Vector2 CellSize => _board.CellSize;
        public Vector2 Origin => _board.Origin;
        public Transform MovableNode => movableNode;

        /// <summary>
        /// Creates the delegates and one reusable tween. The tween calls MoveTween each step and
        /// OnMoveComplete at the end, and Move and Retreat replay it after setting new endpoints.
        /// </summary>
        private void Awake()
        {
            _colliderMap = new Dictionary<Collider2D, Unit>();
            _onUnitDead = OnUnitDead;
            _onBossDead = OnBossDead;
            _onFixedPropDead = OnFixedPropDead;
            _onSelectFixedProp = KillOtherFixedProps;
            _onMonsterUpdateHp = OnMonsterUpdateHp;
            _onMonsterReduceHP = OnMonsterReduceHP;
            _onMonsterDying = OnMonsterDying;
            _onBossDying = OnBossDying;
            _onMoveComplete = OnMoveComplete;
            _delaySpawnMonsters = BattleSystem.SpawnMonsters;
            _onAddMonsters = new FrameEvent(InvokeAddMonsters);
            _moveTween = SimpleTween.EaseOut(MoveTween, MoveTime, false).Then(_onMoveComplete);
            _fixedProps = new FixedUnit[3];
        }

        /// <summary>
        /// Reads BattleSystem.Args, so the battle system must be set up before this runs. The board
        /// must exist before AdaptTopWall reads its origin.
        /// </summary>
        private void Start()
        {
            _usedSecKill = false;
            _sceneCfg = BattleSystem.Args.scene;
            _monsterCfg = BattleSystem.Args.monster;
            _factory = BattleSystem.MonsterFactory;
            _board = new UnitBoard(_sceneCfg);
            AdaptTopWall();
        }

        private void AdaptTopWall()
        {
            // Makes the wall half a cell tall and places it one cell height below the board origin
            // on y. With 100-unit cells that is a 50-unit wall at origin.y - 100.
            var size = topWall.size;
            size.y = _sceneCfg.CellSize.y * 0.5f;
            topWall.size = size;
            var origin = _board.Origin;
            origin.y -= _sceneCfg.CellSize.y;
            topWall.transform.position = origin;
        }

        // 重置
        public void Reset()
        {
            // Kills every unit and prop first, then clears the board and snaps the node back.
            KillAllUnits();
            ResetPosition();
        }

        private void ResetPosition()
        {
            // Clears board state and both counters, then snaps movableNode to the board's start
            // position without tweening.
            _board.Reset();
            _monsterCount = 0;
            _monsterHpCount = 0;
            movableNode.localPosition = _board.Position;
        }

        // 初始化
        public void OnGameInit()
        {
            _usedSecKill = false;
            _alertEnable = true;
            ResetPosition();
            // Fixed props take columns 0, 2 and 4 of the scene's fixed line, as size-1 cells.
            // Global centres are used because props hang under fixedNode and not under the moving
            // board.
            var line = _sceneCfg.FixedLine;
            _fixedProps[0].Slot = _board.CellGlobalCenter(line, 0, 1);
            _fixedProps[1].Slot = _board.CellGlobalCenter(line, 2, 1);
            _fixedProps[2].Slot = _board.CellGlobalCenter(line, 4, 1);
        }

        // ========== 出怪 ==========
        private void InvokeAddMonsters()
        {
            OnAddMonsters?.Invoke();
        }

        /// <summary>
        /// Looks up the unit config, creates the unit under movableNode at the local centre of its
        /// cell for its configured size, and initialises it with hp. It subscribes the unit's death
        /// and registers it through AddUnit. Split, revive and replace reuse this to fill a freed
        /// cell.
        /// </summary>
        public Unit SpawnOne(uint id, int hp, int ln, int col, bool redPacket = false)
        {
            var cfg = Repository.Unit.Get(id);
            var cell = _board.CellCenter(ln, col, cfg.size);
            var unit = _factory.CreateUnit((UnitType)cfg.type, movableNode, cell);
            unit.Initial(cfg, hp);
            unit.OnDead += _onUnitDead;
            AddUnit(unit, ln, col, redPacket);
            return unit;
        }

        /// <summary>
        /// Every unit goes on the board and into the collider map. Only MonsterUnits are counted,
        /// get the red-packet flag and HP handlers, and fire the add-monsters event, once per
        /// monster.
        /// </summary>
        private void AddUnit(Unit unit, int ln, int col, bool redPacket = false)
        {
            _board.Add(unit, ln, col);
            _colliderMap[unit.Collider] = unit;
            if (unit is MonsterUnit monster)
            {
                _monsterCount++;
                if (redPacket) monster.HasRedPacket = true;
                monster.OnDying += _onMonsterDying;
                monster.OnReduceHP += _onMonsterReduceHP;
                monster.OnUpdateHp += _onMonsterUpdateHp;
                _onAddMonsters.Invoke();
            }
        }

        /// <summary>
        /// Unregisters the unit from board and map, hands it back to the factory and releases it.
        /// When a monster dies, fewer monsters may remain, so the sec-kill check runs again.
        /// </summary>
        private void OnUnitDead(Unit unit)
        {
            RemoveUnit(unit);
            _factory.RecycleUnit(unit);
            unit.OnDead -= _onUnitDead;
            unit.Release();
            if (unit is MonsterUnit) TrySecKill();
        }

        /// <summary>
        /// Undoes AddUnit's registration. The OnDead handler itself is removed by the caller.
        /// </summary>
        private void RemoveUnit(Unit unit)
        {
            _board.Remove(unit);
            _colliderMap.Remove(unit.Collider);
            if (unit is MonsterUnit monster)
            {
                monster.OnReduceHP -= _onMonsterReduceHP;
                monster.OnDying -= _onMonsterDying;
                monster.OnUpdateHp -= _onMonsterUpdateHp;
            }
        }

        /// <summary>
        /// Spawns the unit in its cell, then animates it from easeLn rows further along +y. With
        /// easeLn 2 and a cell height of 1.5, it starts 3 units above its cell.
        /// </summary>
        private void EaseSpawnOne(uint id, int hp, int ln, int col, int easeLn)
        {
            var unit = SpawnOne(id, hp, ln, col);
            var dest = unit.LocalPosition;
            var start = dest;
            start.y += easeLn * _board.CellSize.y;
            unit.Move(start, dest);
        }

        /// <summary>
        /// Frees the old unit's board cell and spawns the new config at the same line and column.
        /// The old unit is not killed here.
        /// </summary>
        public void ReplaceUnit(Unit unit, uint id, int hp)
        {
            var ln = unit.Line;
            var col = unit.Column;
            _board.Remove(unit);
            SpawnOne(id, hp, ln, col);
        }

        /// <summary>
        /// Fills the board's next line. A column id of 0 leaves that cell empty, and each hpN goes
        /// with idN.
        /// </summary>
        public void SpawnNewLine(uint col0, int hp0, uint col1, int hp1, uint col2, int hp2, uint col3, int hp3, uint col4, int hp4, uint col5, int hp5)
        {
            var ln = _board.NewLine;
            if (col0 > 0) SpawnOne(col0, hp0, ln, 0);
            if (col1 > 0) SpawnOne(col1, hp1, ln, 1);
            if (col2 > 0) SpawnOne(col2, hp2, ln, 2);
            if (col3 > 0) SpawnOne(col3, hp3, ln, 3);
            if (col4 > 0) SpawnOne(col4, hp4, ln, 4);
            if (col5 > 0) SpawnOne(col5, hp5, ln, 5);
        }

        /// <summary>
        /// Same as SpawnNewLine but on the board's broken line, with each unit easing in from
        /// easeLn rows away.
        /// </summary>
        public void SpawnBrokenLine(int easeLn, uint col0, int hp0, uint col1, int hp1, uint col2, int hp2, uint col3, int hp3, uint col4, int hp4, uint col5, int hp5)
        {
            var ln = _board.BrokenLine;
            if (col0 > 0) EaseSpawnOne(col0, hp0, ln, 0, easeLn);
            if (col1 > 0) EaseSpawnOne(col1, hp1, ln, 1, easeLn);
            if (col2 > 0) EaseSpawnOne(col2, hp2, ln, 2, easeLn);
            if (col3 > 0) EaseSpawnOne(col3, hp3, ln, 3, easeLn);
            if (col4 > 0) EaseSpawnOne(col4, hp4, ln, 4, easeLn);
            if (col5 > 0) EaseSpawnOne(col5, hp5, ln, 5, easeLn);
        }

        public void OnMonsterReduceHP()
        {
            // Any HP loss can drop the remaining monsters' total HP enough to allow a sec kill.
            TrySecKill();
        }

        public void OnMonsterUpdateHp(int value)
        {
            BattleSystem.OnUpdateMonsterHp(value);
        }

        private void OnMonsterDying()
        {
            // Counted at dying rather than at death, so sec-kill and freeze checks ignore monsters
            // that are already dying.
            _monsterCount--;
        }

        // ========== BOSS ==========
        public void SpawnBoss(uint id, int hp)
        {
            // Boss lines are reserved before BossCenter is read, since that position depends on
            // them. The boss itself is never put on the board, only into the map and the monster
            // count.
            _board.SetBossLines(3);
            var cfg = Repository.Unit.Get(id);
            var position = _board.BossCenter;
            _boss = _factory.CreateUnit(UnitType.Boss, fixedNode, position) as MonsterUnit;
            if (_boss == null) throw new Exception("Create boss unit failed");
            _boss.Initial(cfg, hp);
            _boss.OnDead += _onBossDead;
            _boss.OnDying += _onBossDying;
            _colliderMap[_boss.Collider] = _boss;
            _monsterCount++;
            _onAddMonsters.Invoke();
        }

        private void OnBossDying()
        {
            // When the boss starts dying, every board monster's HP is set to zero.
            _monsterCount--;
            KillAllMonsters();
        }

        private void OnBossDead(Unit unit)
        {
            // Undoes SpawnBoss's registration. Clearing _boss makes HasBoss false, which lets sec
            // kill run again.
            _colliderMap.Remove(_boss.Collider);
            _boss.OnDead -= _onBossDead;
            _factory.RecycleUnit(_boss);
            _boss.OnDying -= _onBossDying;
            _boss.Release();
            _boss = null;
        }

        public int GetBossHp()
        {
            // Uses Unity's object truth test, so a destroyed or missing boss reports 0.
            return _boss ? _boss.Hp : 0;
        }

        // ========== 固定道具 ==========
        public void SpawnFixedProps(int slot0, int slot1, int slot2)
        {
            // 0 leaves a slot empty. A nonzero value is a signed prop id whose sign picks the
            // side.
            if (slot0 != 0) SpawnFixedProp(0, slot0);
            if (slot1 != 0) SpawnFixedProp(1, slot1);
            if (slot2 != 0) SpawnFixedProp(2, slot2);
        }

        private void SpawnFixedProp(int index, int id)
        {
            // A positive id gives side 0 and a negative id gives side 1. The magnitude is the
            // config id, so -7 loads config 7 on side 1. A config that is not a prop type throws.
            var side = id > 0 ? 0 : 1;
            var absId = (uint)(id > 0 ? id : -id);
            var cfg = Repository.Unit.Get(absId);
            if (cfg.type != (int)UnitType.Prop)
            {
                throw new Exception($"Target is not a prop, id = {id}");
            }
            var slot = _fixedProps[index].Slot;
            var prop = _factory.CreateUnit(UnitType.Prop, fixedNode, slot) as PropUnit;
            if (prop == null) throw new Exception("Create prop unit failed");
            prop.Initial(cfg, side);
            prop.OnDead += _onFixedPropDead;
            prop.OnFirstHit += _onSelectFixedProp;
            // Column stores the slot index so OnFixedPropDead can clear this slot later.
            prop.Column = index;
            _fixedProps[index].Unit = prop;
            _colliderMap[prop.Collider] = prop;
        }

        private void OnFixedPropDead(Unit unit)
        {
            var prop = unit as PropUnit;
            if (prop == null) throw new Exception("unit is not a PropUnit");
            // Frees the slot and sets Column to -1 before the prop returns to the factory.
            _fixedProps[prop.Column].Unit = null;
            _colliderMap.Remove(prop.Collider);
            prop.Column = -1;
            prop.OnDead -= _onFixedPropDead;
            prop.OnFirstHit -= _onSelectFixedProp;
            prop.Release();
            _factory.RecycleUnit(prop);
        }

        // ========== 位置查询 ==========
        public Vector2 BossPosition()
        {
            return _board.BossCenter;
        }

        public Vector2 BossWeakPosition()
        {
            // Needs a live boss, because _boss is dereferenced without a check.
            return _boss.GetBossWeakPosition();
        }

        public Vector2 CellPosition(int ln, int col, int size)
        {
            // Converts the board-local cell centre into movableNode's parent space by adding the
            // board's current offset.
            return _board.CellCenter(ln, col, size) + (Vector2)_board.Position;
        }

        public Vector2 CellLocalPosition(int ln, int col, int size)
        {
            return _board.CellCenter(ln, col, size);
        }

        public void SetUnitActive(int ln, int col, bool active)
        {
            // Empty cells are ignored. Making a unit active also plays its show effect.
            var unit = _board.GetUnit(ln, col);
            if (unit == null) return;
            unit.Active = active;
            if (active) unit.DoShow();
        }

        /// <summary>
        /// Returns 0 for an empty cell and 1 for a single-cell unit or a non-anchor cell of a
        /// larger unit. A larger unit returns its full Size only at its anchor, so a size-2 unit
        /// anchored at column 2 gives 2 there and 1 at column 3.
        /// </summary>
        private int GetSpawnSize(int ln, int col)
        {
            var unit = _board.GetUnit(ln, col);
            if (unit == null) return 0;
            if (unit.Size == 1) return 1;
            if (!_board.IsAnchorOf(unit, ln, col)) return 1;
            return unit.Size;
        }

        /// <summary>
        /// Reports the next spawn line, the last occupied line and each of its six columns'
        /// occupancy as GetSpawnSize values.
        /// </summary>
        public void TailLineInfo(out int nextLn, out int tailLn, out int col0, out int col1, out int col2, out int col3, out int col4, out int col5)
        {
            nextLn = _board.NewLine;
            tailLn = _board.UnitTail;
            col0 = GetSpawnSize(tailLn, 0);
            col1 = GetSpawnSize(tailLn, 1);
            col2 = GetSpawnSize(tailLn, 2);
            col3 = GetSpawnSize(tailLn, 3);
            col4 = GetSpawnSize(tailLn, 4);
            col5 = GetSpawnSize(tailLn, 5);
        }

        /// <summary>
        /// Moves the monster one line forward (ln - 1) into a free column picked by FrontEmptySlot.
        /// It stays put when both candidates are blocked.
        /// </summary>
        public void MonsterForwardOneLine(MonsterUnit monster)
        {
            var ln = monster.Line;
            var col = monster.Column;
            var destCol = FrontEmptySlot(ln, col, monster.Size);
            if (destCol == -1) return;
            var destLn = ln - 1;
            _board.MoveUnit(monster, destLn, destCol);
            var cellPos = _board.CellCenter(destLn, destCol, monster.Size);
            monster.MoveTo(cellPos, true);
        }

        private int FrontEmptySlot(int ln, int col, int size)
        {
            // Columns shift by the line's parity, so a unit at column 3 with parity 1 considers
            // columns 2 and 3 on the line ahead. The two slant checks approach from opposite
            // sides, and if both are clear one column is chosen at random.
            var odevity = UnitBoard.LineOdevity(ln);
            var destLn = ln - 1;
            var destCol0 = col - odevity;
            var leftEmpty = _board.IsSlantEmpty(destLn, destCol0, 1, -1, size);
            var destCol1 = destCol0 + size;
            var rightEmpty = _board.IsSlantEmpty(destLn, destCol1, -1, -1, size);
            if (!leftEmpty && !rightEmpty) return -1;
            if (leftEmpty && rightEmpty) return Random.value < 0.5f ? destCol0 : destCol0 + 1;
            return leftEmpty ? destCol0 : destCol0 + 1;
        }

        public void FindEmptySlots(ICollection<Vector2Int> results)
        {
            _board.FindEmptyCells(results);
        }

        /// <summary>
        /// The boss is added whatever its Alive state, then only living board monsters. Results are
        /// appended without clearing the collection.
        /// </summary>
        public void GetAllMonster(ICollection<MonsterUnit> results)
        {
            if (_boss != null) results.Add(_boss);
            foreach (var unit in _board.AllUnits())
            {
                if (unit is MonsterUnit m && m.Alive) results.Add(m);
            }
        }

        /// <summary>
        /// A partial Fisher-Yates shuffle randomises only the first min(count, n) positions, then
        /// trims the list to n. With 5 monsters and n = 2, two random picks are swapped into
        /// positions 0 and 1 and the other three are removed.
        /// </summary>
        public void GetRandomMonsters(int n, List<MonsterUnit> results)
        {
            GetAllMonster(results);
            var count = results.Count;
            var c = Math.Min(count, n);
            for (int i = 0; i < c; i++)
            {
                int k = Random.Range(i, count);
                var temp = results[i];
                results[i] = results[k];
                results[k] = temp;
            }
            if (count > n)
            {
                results.RemoveRange(n, count - n);
            }
        }

        public void GetFeatureMonsters(ICollection<MonsterUnit> results)
        {
            // Same filter as GetAllMonster, keeping only monsters that have a feature.
            if (_boss != null && _boss.FeatureType != Feature.FeatureType.None) results.Add(_boss);
            foreach (var unit in _board.AllUnits())
            {
                if (unit is MonsterUnit m && m.Alive && m.FeatureType != Feature.FeatureType.None) results.Add(m);
            }
        }

        // ========== 回合/战斗驱动 ==========
        public void OnGameStart()
        {
            StartRoundTimer();
        }

        private bool IsGameRunning => _roundTimer != 0;

        private void StartRoundTimer()
        {
            // Calls OnRoundTimeout every roundInterval, which raises OnRound.
            _roundTimer = Timer.SetInterval(_monsterCfg.roundInterval, OnRoundTimeout);
        }

        private void StopRoundTimer()
        {
            if (_roundTimer > 0)
            {
                Timer.CancelInterval(ref _roundTimer);
            }
        }

        private void OnRoundTimeout()
        {
            OnRound?.Invoke();
        }

        private void KillAllFixedProps(bool force)
        {
            foreach (var prop in _fixedProps)
            {
                // Each occupied slot is killed with the force flag passed in. Empty slots are
                // skipped.
                if (prop.Unit != null) prop.Unit.Kill(force);
            }
        }

        /// <summary>
        /// Runs on a prop's first hit: every other occupied slot is force-killed, so only the hit
        /// prop stays.
        /// </summary>
        private void KillOtherFixedProps(Unit unit)
        {
            foreach (var prop in _fixedProps)
            {
                if (prop.Unit != null && prop.Unit != unit)
                {
                    prop.Unit.Kill(true);
                }
            }
        }

        public void OnRoundStart()
        {
            // Notifies the boss and every board unit, clears all fixed props, raises OnRound, and
            // spawns the next monsters through BattleSystem after a 0.5 delay.
            if (_boss != null) _boss.OnRoundStart();
            foreach (var unit in _board.AllUnits()) unit.OnRoundStart();
            KillAllFixedProps(true);
            OnRound?.Invoke();
            Timer.SetTimeout(0.5f, _delaySpawnMonsters);// 延迟出怪
        }

        public bool DevourMonster(MonsterUnit devourer, MonsterUnit food)
        {
            // Fails on a missing unit or when the devourer is not strictly larger. Otherwise the
            // devourer is healed by the food's current HP.
            if (!devourer || !food) return false;
            if (devourer.Size <= food.Size) return false;
            BattleSystem.FightingRule.Cure(devourer, food.Hp);
            devourer.OnDevour();
            food.BeDevour(devourer.Position);
            return true;
        }

        public bool SplitMonster(MonsterUnit monster, uint id, int hp)
        {
            // Only units of size 2 or more can split. The old cell is freed and two new monsters
            // are spawned in columns col and col + 1. Both animate out from the old monster's
            // position, and 2 * hp is added to the spawned-HP total.
            if (monster.Size < 2) return false;
            var ln = monster.Line;
            var col = monster.Column;
            var localPos = monster.LocalPosition;
            _board.Remove(monster);
            var newMonster0 = SpawnOne(id, hp, ln, col);
            newMonster0.Move(localPos, _board.CellCenter(ln, col, newMonster0.Size));
            var newMonster1 = SpawnOne(id, hp, ln, col + 1);
            newMonster1.Move(localPos, _board.CellCenter(ln, col + 1, newMonster1.Size));
            BattleSystem.AddSpawnMonsterHp(hp * 2);
            return true;
        }

        public MonsterUnit CreateReviveEgg(MonsterUnit monster, uint id, int hp)
        {
            // Frees the cell of a size-2+ monster and puts the egg at its line and column. The old
            // monster is not killed here.
            if (monster.Size < 2) return null;
            var ln = monster.Line;
            var col = monster.Column;
            _board.Remove(monster);
            return SpawnOne(id, hp, ln, col) as MonsterUnit;
        }

        public MonsterUnit CreateReviveMonster(MonsterUnit monster, uint id, int hp)
        {
            // Like CreateReviveEgg, but the old monster is made to suicide before its cell is
            // reused.
            if (monster.Size < 2) return null;
            var ln = monster.Line;
            var col = monster.Column;
            BattleSystem.FightingRule.Suicide(monster);
            _board.Remove(monster);
            return SpawnOne(id, hp, ln, col) as MonsterUnit;
        }

        public UnitBoard.MatrixEnumerator GetAllUnits()
        {
            return _board.AllUnits();
        }

        public void TrySecKill()
        {
            // Runs through a zero-delay timeout instead of inside the hit or death handler that
            // called it.
            if(CanSecKillAll()) Timer.SetTimeout(0f, SecKillAll);
        }

        /// <summary>
        /// Allowed only once per game, with no boss, between 1 and behead_amount counted monsters,
        /// no elites and at least one normal. Total attack times behead_param must cover the
        /// normals' total HP. With behead_param 3, attack 30 and normals at 40 and 50 HP, 90 &gt;=
        /// 90 passes.
        /// </summary>
        public bool CanSecKillAll()
        {
            if (_monsterCount > Repository.SystemConfig.behead_amount || _monsterCount == 0) return false;
            if (_usedSecKill) return false;
            if (HasBoss) return false;
            CountMonsterAlive(out int normal, out int elite, out int high);
            if (elite > 0 || normal == 0) return false;
            var cfg = Repository.SystemConfig;
            if (normal > cfg.behead_amount) return false;
            //计算总血量
            int totalHp = 0;
            foreach (var unit in _board.AllUnits())
            {
                if (unit is MonsterUnit monster && monster.Type == UnitType.Normal) totalHp += monster.Hp;
            }
            return BattleSystem.Immortal.GetTotalAttack() * cfg.behead_param >= totalHp;
        }

        public void SecKillAll()
        {
            // Checked again because the call was deferred, so the game may have ended or the board
            // emptied in the meantime.
            if (!IsGameRunning || _monsterCount == 0) return;
            _usedSecKill = true;
            var matrix = _board.AllUnits();
            foreach (var unit in matrix)
            {
                if (unit is MonsterUnit monster && monster.Alive)
                {
                    BattleSystem.FightingRule.Suicide(monster);
                }
            }
            EffectUtils.PlaySecKill();
            Audio.PlaySound(81, SoundLayer.Default);
        }

        public Vector2 LineCenter(int ln)
        {
            return _board.LineCenter(ln);
        }

        public Vector2 ColumnCenter(int ln, int col)
        {
            return _board.ColumnCenter(ln, col);
        }

        public void GetLineMonsters(int ln, ICollection<MonsterUnit> results)
        {
            _board.GetLineMonsters(ln, results);
        }

        public void GetColumnMonsters(int ln, int col, ICollection<MonsterUnit> results)
        {
            // The boss, when present, is always added ahead of the column's board monsters.
            if (_boss != null) results.Add(_boss);
            _board.GetColumnMonsters(ln, col, results);
        }

        public UnitBoard.SlotList NeighborCells(Unit unit)
        {
            return _board.NeighborCells(unit.Line, unit.Column, unit.Size);
        }

        public UnitBoard.FilledSlotList FilledNeighborCells(int ln, int col, int size)
        {
            return _board.FilledNeighborCells(ln, col, size);
        }

        public UnitBoard.EmptySlotList EmptyNeighborCells(int ln, int col, int size)
        {
            return _board.EmptyNeighborCells(ln, col, size);
        }

        public UnitBoard.MonsterList NeighborMonsters(int ln, int col, int size)
        {
            return _board.NeighborMonsters(ln, col, size);
        }

        public UnitBoard.MonsterList NeighborMonsters(Unit unit)
        {
            return _board.NeighborMonsters(unit.Line, unit.Column, unit.Size);
        }

        public UnitBoard.MonsterList XMonsters(int ln, int col)
        {
            return _board.XMonsters(ln, col);
        }

        public void GetCell(Vector2 pos, out int ln, out int col)
        {
            _board.GetCell(pos, out ln, out col);
        }

        /// <summary>
        /// Only units in the collider map (board, boss and props) whose type matches the mask are
        /// marked. Returns whether any were.
        /// </summary>
        public bool MarkSelectable(int typeMask)
        {
            bool result = false;
            foreach (var pair in _colliderMap)
            {
                var unit = pair.Value;
                if (!unit.IsType(typeMask)) continue;
                unit.SetSelectable(true);
                result = true;
            }
            return result;
        }

        public void ClearSelectable()
        {
            foreach (var pair in _colliderMap)
            {
                var unit = pair.Value;
                if (!unit.Selectable) continue;
                unit.SetSelectable(false);
            }
        }

        public void OnGameOver()
        {
            StopRoundTimer();
        }

        public void OnGameRevive()
        {
            StartRoundTimer();
        }

        /// <summary>
        /// Counts board MonsterUnits only, not the boss. The high-HP count is independent of type,
        /// so one monster can count as both normal and high.
        /// </summary>
        public void CountMonsterAlive(out int normal, out int elite, out int high)
        {
            normal = 0;
            elite = 0;
            high = 0;
            foreach (var unit in _board.AllUnits())
            {
                if (!(unit is MonsterUnit monster)) continue;
                switch (monster.Type)
                {
                    case UnitType.Normal:
                        normal++;
                        break;
                    case UnitType.Elite:
                        elite++;
                        break;
                }
                if (monster.HighHp) high++;
            }
        }

        public void Retreat(int lines)
        {
            // Uses the Advance move type so that finishing the retreat starts the player's round
            // like a normal advance.
            _moveType = MoveType.Advance;
            _board.Retreat(lines);
            _moveStart = movableNode.localPosition;
            _moveDest = _board.Position;
            _moveTween.Play();
            BattleSystem.OnLegionRetreat(lines);
        }

        private void KillAllUnits()
        {
            if (_boss) _boss.Kill(true);
            foreach (var unit in _board.AllUnits()) unit.Kill(true);
            KillAllFixedProps(true);
        }

        private void KillAllMonsters()
        {
            foreach (var unit in _board.AllUnits())
            {
                if (!(unit is MonsterUnit monster)) continue;
                monster.AddHp(-monster.Hp, false);
            }
        }

        public void OnGameRelease()
        {
            _usedSecKill = false;
            StopRoundTimer();
            KillAllUnits();
        }

        public void Freeze(int rounds)
        {
            // Overwrites any remaining count rather than adding to it.
            _freezeRounds = rounds;
        }

        public bool IsFreeze()
        {
            return _freezeRounds > 0;
        }

        /// <summary>
        /// Returns true when the legion may act. An empty legion ends the freeze at once. Otherwise
        /// one round is used up, so Freeze(2) returns false twice and then true.
        /// </summary>
        public bool Unfreeze()
        {
            if (_freezeRounds <= 0) return true;
            if (_monsterCount == 0)
            {
                _freezeRounds = 0;
                return true;
            }
            _freezeRounds--;
            return false;
        }

        public void Advance(int lines)
        {
            Move(MoveType.Advance, lines);
            OnAdvance?.Invoke();
        }

        public void Sprint()
        {
            // A one-line move that raises no OnAdvance and, on completion, does not start the
            // player's round.
            Move(MoveType.Sprint, 1);
        }

        private void Move(MoveType moveType, int lines)
        {
            _moveType = moveType;
            _board.Advance(lines);
            // Starts from the node's current position, which may be mid-tween, and heads for the
            // board's new offset. The boss's weak spot is re-rolled on every move.
            _moveStart = movableNode.localPosition;
            _moveDest = _board.Position;
            _moveTween.Play();
            if (HasBoss) _boss.RandomBossWeak();
        }

        private void MoveTween(float t)
        {
            movableNode.localPosition = Vector3.Lerp(_moveStart, _moveDest, t);
        }

        private void OnMoveComplete()
        {
            // Updates the alert and clears props that reached the terminus. A monster at the
            // terminus loses the game; otherwise every move except Sprint hands the turn to the
            // player. Reorder also raises OnReorderComplete.
            UpdateAlert();
            if (_board.PropReachTerminus) RemoveTerminusProps();
            if (_board.MonsterReachTerminus)
            {
                BattleSystem.GameOver(false);
            }
            else if (_moveType != MoveType.Sprint)
            {
                BattleSystem.PlayerRoundStart();
            }
            if (_moveType == MoveType.Reorder) OnReorderComplete?.Invoke();
        }

        public void DisableAlert()
        {
            _alertEnable = false;
        }

        private void UpdateAlert()
        {
            if (!_alertEnable) return;
            // Alert holds while the monsters have advanced the full board depth. Only a change
            // from the last reported state is sent.
            var alert = _board.MaxLines == _board.MonsterAdvanceLines;
            if (_isAlert == alert) return;
            _isAlert = alert;
            BattleSystem.OnAlertChanged(alert);
        }

        private void RemoveTerminusProps()
        {
            // Force-kills every prop on the board's prop head line.
            foreach (var item in _board.LineProps(_board.PropHead))
            {
                item.Kill(true);
            }
        }

        public Unit GetUnit(Collider2D collider2d)
        {
            // Returns null for a collider that belongs to no registered unit.
            return _colliderMap.TryGetValue(collider2d, out var unit) ? unit : null;
        }

        public MonsterUnit GetMonster(int ln, int col)
        {
            return _board.GetMonster(ln, col);
        }

        public void Reorder(IReorderRule rule)
        {
            _moveType = MoveType.Reorder;
            // The rule rearranges the board. Each unit then animates to its new anchor, and
            // completion is timed by moveDuration instead of the node tween, since movableNode
            // does not move.
            rule.Reorder(_board);
            foreach (var unit in _board.AllUnits())
            {
                unit.MoveTo(_board.UnitAnchor(unit), false);
            }
            OnReorder?.Invoke();
            Timer.SetTimeout(_monsterCfg.moveDuration, _onMoveComplete);
        }

        public int ToBoardLine(int ln)
        {
            return _board.MaxLines - _board.MovedLines + ln;
        }
    }
}
