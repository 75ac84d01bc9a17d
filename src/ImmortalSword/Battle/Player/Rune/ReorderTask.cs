/*
 * When cast, plays the rune effect, waits DamageDelay seconds, then reorders the legion with a
 * ReviveReorder.
 */
using System.Collections;
using ImmortalSword.Battle.Enemy.Reorder;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    public class ReorderTask : RuneTask
    {
        /// <summary>
        /// Built once per task and passed to every Reorder call.
        /// </summary>
        private readonly ReviveReorder _reviveReorder;
        public ReorderTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            _reviveReorder = new ReviveReorder();
        }

        protected override IEnumerator MainTask()
        {
            EffectUtils.PlayOnEffectLayer(Entity.Effect, Vector2.zero);
            
            yield return Wait(Entity.DamageDelay);
            
            BattleSystem.MonsterLegion.Reorder(_reviveReorder);
        }
    }
}
