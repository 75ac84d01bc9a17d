/*
 * Plays a dark cloud effect at the world origin once triggered and stops it when disabled. On
 * disable it also reports the id taken from arg1 to BattleSystem.OnBuffDisable.
 */
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Buff
{
    public class DarkCloudBuff : BasicBuff
    {
        private uint _effect;
        private int _buffId;

        public override BuffType Type => BuffType.DarkCloud;

        protected override void OnInitial(int arg0, int arg1)
        {
            _buffId = arg1;
        }

        protected override void OnEnable(IBuffTarget target)
        {
        }

        protected override void OnDisable(IBuffTarget target)
        {
            BattleSystem.OnBuffDisable(_buffId);

            if (_effect != 0)
            {
                Effect.Stop(_effect);
                _effect = 0;
            }
        }

        protected override void OnTrigger(IBuffTarget target)
        {
            // Enabling does nothing, so the effect first appears on the first trigger. The zero
            // check keeps later triggers from starting a second effect.
            if (_effect == 0)
            {
                _effect = EffectUtils.PlayDarkCloud(Vector3.zero);
            }
        }
    }
}
