/*
 * Each trigger round stops any earlier line, gathers every monster into a reused list, picks the
 * other wounded one with the lowest HP ratio, heals it and draws a line to it. FollowTarget then
 * runs on the owner's OnUpdate and moves the line each frame until StopLine detaches it.
 */
using System.Collections.Generic;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Every round_time_1 rounds the most wounded other monster is healed by value_1 percent of its
    /// max HP, and a treat line follows it until the next heal or until it dies.
    /// </summary>
    public class TreatFeature : IntervalRoundsFeature
    {
        private readonly List<MonsterUnit> _monsters = new List<MonsterUnit>();
        private readonly System.Action _onUpdate;
        private MonsterUnit _target;
        private uint _line;

        public TreatFeature()
        {
            _onUpdate = FollowTarget;
        }

        protected override void OnTriggerRound()
        {
            // StopLine also clears _target, so the search below compares only this round's
            // candidates and never last round's target.
            StopLine();
            BattleSystem.MonsterLegion.GetAllMonster(_monsters);
            foreach (var monster in _monsters)
            {
                if (monster == MonsterUnit || monster.Hp >= monster.MaxHp) continue;
                if (_target == null || HpRate(monster) < HpRate(_target)) _target = monster;
            }
            _monsters.Clear();
            if (_target == null) return;

            // Rounded up: 10 percent of 255 max HP is 25.5, so 26 HP is cured.
            BattleSystem.FightingRule.Cure(_target, Mathf.CeilToInt(_target.MaxHp * Data.value_1 / 100F));
            _line = EffectUtils.PlayTreatLine(MonsterUnit.transform, _target.Position);
            MonsterUnit.OnUpdate += _onUpdate;
        }

        private static float HpRate(MonsterUnit monster) => (float)monster.Hp / monster.MaxHp;

        private void FollowTarget()
        {
            if (_target.Alive) EffectUtils.UpdateTreatLine(_line, MonsterUnit.transform, _target.Position);
            else StopLine();
        }

        private void StopLine()
        {
            MonsterUnit.OnUpdate -= _onUpdate;
            // A zero id means no line is playing.
            if (_line > 0) Effect.Stop(_line);
            _line = 0;
            _target = null;
        }

        protected override void OnDisable() => StopLine();
    }
}
