/*
 * Gives a monster target the Shield border and a shield effect while active. On disable the border
 * falls back to BossShield for bosses and to Normal otherwise.
 */
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Buff
{
    public class ShieldBuff : BasicBuff
    {
        private const int EffectId = 1105;
        private uint _effect;

        public override BuffType Type => BuffType.Shield;

        protected override void OnEnable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                monster.SetBorderType(BorderType.Shield);
                _effect = Effect.PlayOnParent(EffectId, monster.transform, monster.Size);
            }
        }

        protected override void OnDisable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                monster.SetBorderType(monster.IsBoss ? BorderType.BossShield : BorderType.Normal);
            }

            if (_effect > 0)
            {
                // Ends the effect through StopEmit rather than Stop, then clears the handle so a
                // reused instance does not act on the old effect.
                Effect.StopEmit(_effect);
                _effect = 0;
            }
        }
    }
}
