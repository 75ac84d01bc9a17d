/*
 * When cast, plays the rune effect and waits DamageDelay seconds. Each monster returned by
 * GetFeatureMonsters then gets a Seal buff lasting PersistRounds.
 */
using System.Collections;
using System.Collections.Generic;
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    public class SealTask : RuneTask
    {
        private readonly List<MonsterUnit> _list;

        public SealTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            _list = new List<MonsterUnit>();
        }


        protected override IEnumerator MainTask()
        {
            EffectUtils.PlayOnEffectLayer(Entity.Effect, Vector2.zero);
            
            yield return Wait(Entity.DamageDelay);
            
            BattleSystem.MonsterLegion.GetFeatureMonsters(_list);
            
            foreach (var unit in _list)
            {
                unit.AddBuff(BuffType.Seal, PersistRounds);
            }
            // Cleared so the reused list is empty again for the next cast.
            _list.Clear();
        }
    }
}
