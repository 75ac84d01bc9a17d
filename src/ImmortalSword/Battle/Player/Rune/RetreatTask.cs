/*
 * When cast, plays the rune effect, waits DamageDelay seconds, then calls Retreat on the legion
 * with Info.Argument.
 */
using System.Collections;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    public class RetreatTask : RuneTask
    {
        public RetreatTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
        }

        protected override IEnumerator MainTask()
        {
            EffectUtils.PlayOnEffectLayer(Entity.Effect, Vector2.zero);
            
            yield return Wait(Entity.DamageDelay);
            
            BattleSystem.MonsterLegion.Retreat(Info.Argument);
        }
    }
}
