/*
 * Adds a separation to the immortal, scaled from arg0 as a percentage, so 40 becomes 0.4.
 * Disabling reports the arg1 id and then calls RemoveSeparation, which takes no amount.
 */
using UnityEngine;

namespace ImmortalSword.Battle.Buff
{
    public class SeparationBuff : BasicBuff
    {
        private uint _effect;
        private int _buffId;
        private int _damageRatio;

        public override BuffType Type => BuffType.Separation;

        protected override void OnInitial(int arg0, int arg1)
        {
            _damageRatio = arg0;
            _buffId = arg1;
        }

        protected override void OnEnable(IBuffTarget target)
        {
            BattleSystem.Immortal.AddSeparation(_damageRatio * 0.01f);
        }

        protected override void OnDisable(IBuffTarget target)
        {
            BattleSystem.OnBuffDisable(_buffId);
            BattleSystem.Immortal.RemoveSeparation();
        }
    }
}
