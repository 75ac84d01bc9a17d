/*
 * Places webs on legion cells and spreads hit damage through them. Each combo puts a web on the
 * sword's cell, or renews its rounds if one is there; each round every web loses a round and is
 * removed at zero. When FightingRule reports hit damage on a monster, each web on the sword's cell
 * or next to the hit unit passes Info.Argument percent of it to the monster on its cell and that
 * monster's neighbors. A helper set keeps any monster from being hurt twice per hit.
 */
using System.Collections.Generic;
using System.Linq;
using ImmortalSword.Battle.Config;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    public class SpiderWebTask : ComboTask
    {
        private readonly Dictionary<int, SpiderWeb> _webMap;
        private readonly HashSet<MonsterUnit> _helperSet;
        /// <summary>
        /// Column count of the legion grid, used to turn a cell into one integer key.
        /// </summary>
        private readonly int _maxColumn;

        public SpiderWebTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            SceneConfig args = BattleSystem.Args.scene;
            _maxColumn = args.MatrixSize.x;
            _webMap = new Dictionary<int, SpiderWeb>();
            _helperSet = new  HashSet<MonsterUnit>();
        }

        protected override void OnRelease()
        {
            base.OnRelease();
            foreach (var item in _webMap)
            {
                Effect.Stop(item.Value.Effect);
            }
            _webMap.Clear();
            FightingRule.OnHitDamage -= OnHitDamage;
        }

        protected override void OncePassiveTask()
        {
            base.OncePassiveTask();
            FightingRule.OnHitDamage += OnHitDamage;
        }

        protected override void OnAchieveCombo(Sword sword, MonsterUnit monster)
        {
            Legion.GetCell(sword.Position, out var ln, out var col);
            
            var pos = Legion.CellLocalPosition(ln, col, 1);
            var id = ln * _maxColumn + col;
            
            if (_webMap.TryGetValue(id, out var wall))
            {
                ResetWeb(ref wall, pos);
            }
            else
            {
                wall = SpawnWeb(pos);
            }

            // SpiderWeb is a struct, so the renewed copy must be written back into the map.
            _webMap[id] = wall;
        }

        private void ResetWeb(ref SpiderWeb wall, Vector2 pos)
        {
            wall.Rounds = Info.PersistRounds;
        }

        private SpiderWeb SpawnWeb(Vector3 pos)
        {
            return new SpiderWeb()
            {
                Effect = Effect.PlayOnParent(Entity.Effect, Legion.MovableNode, pos),
                Rounds = Info.PersistRounds,
            };
        }
        
        protected override void RoundPassiveTask()
        {
            for (var i = _webMap.Keys.Count - 1; i >= 0; --i)
            {
                var key = _webMap.Keys.ElementAt(i);
                var value = _webMap.Values.ElementAt(i);
                // A web made with 3 rounds survives two ticks and is removed on the third, when
                // Rounds falls to 0.
                if (--value.Rounds > 0)
                {
                    // value is a struct copy, so the decrement is stored back under the same key.
                    _webMap[key] = value;
                }
                else
                {
                    Effect.StopEmit(value.Effect);
                    _webMap.Remove(key);
                }
            }
        }

        private void OnHitDamage(Sword sword, Unit unit, int damage)
        {
            if (!(unit is MonsterUnit monster))
                return;
            
            // Marking the hit monster first keeps transferred damage from landing on it as well.
            _helperSet.Add(monster);
            
            Legion.GetCell(sword.Position, out var ln, out var col);
            var id = ln * _maxColumn + col;
            
            if (_webMap.ContainsKey(id))
            {
                TransferDamage(ln, col, damage);
            }

            foreach (var pos in Legion.NeighborCells(unit))
            {
                id = pos.y * _maxColumn + pos.x;
                if (_webMap.ContainsKey(id))
                    TransferDamage(pos.y, pos.x, damage);
            }
            
            _helperSet.Clear();
        }

        private void TransferDamage(int ln, int col, int damage)
        {
            // Computed from the original hit damage on each call; 41 damage with Argument 25 gives
            // 10.25, rounded up to 11.
            damage = Mathf.CeilToInt(damage * Info.Argument / 100f);
            var monster = Legion.GetMonster(ln, col);
            if (monster != null && !_helperSet.Contains(monster))
            {
                _helperSet.Add(monster);
                FightingRule.HurtMonster(monster, damage);
            }

            foreach (var neighbor in Legion.NeighborMonsters(ln, col, 1))
            {
                if (!_helperSet.Contains(neighbor))
                {
                    _helperSet.Add(neighbor);
                    FightingRule.HurtMonster(neighbor, damage);
                }
            }
        }
        
        private struct SpiderWeb
        {
            public uint Effect;
            public int Rounds;

            public SpiderWeb(uint effect, int rounds)
            {
                Effect = effect;
                Rounds = rounds;
            }
        }
    }
}
