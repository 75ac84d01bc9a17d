/*
 * On each combo, starts a coroutine that replays the rune effect and waits DamageDelay seconds. It
 * then hurts every monster in the legion by Info.Argument percent of the owning sword's damage,
 * rounded up.
 */
using System.Collections;
using System.Collections.Generic;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    public class SwordRainTask : ComboTask
    {
        private readonly List<MonsterUnit> _list;
        private uint _effect;
        
        public SwordRainTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            _list = new List<MonsterUnit>();
        }

        protected override void OnAchieveCombo(Sword sword, MonsterUnit monster)
        {
            SelmeTix.Time.Timer.SetCoroutine(AttackRoutine());
        }
        
        private IEnumerator AttackRoutine()
        {
            PlayEffect();

            yield return Wait(Entity.DamageDelay);

            Legion.GetAllMonster(_list);
            
            // Uses the rune's own sword rather than the combo sword, and reads its damage after
            // the delay.
            var damage = Mathf.CeilToInt(Entity.Sword.Damage * Info.Argument / 100f);

            foreach (var m in _list)
            {
                FightingRule.HurtMonster(m, damage);
            }

            _list.Clear();
        }
        
        private void PlayEffect()
        {
            // Stops the effect from an earlier combo so only one copy plays.
            if (_effect > 0u)
            {
                Effect.Stop(_effect);
            }
            _effect = EffectUtils.PlayOnEffectLayer(Entity.Effect, Vector3.zero);
        }
    }
}
