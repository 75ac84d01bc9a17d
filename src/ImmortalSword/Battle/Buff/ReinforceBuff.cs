/*
 * Raises a sword's reinforce by a ratio while active and can show an effect chosen by arg1. With
 * EffectLevel 1 it competes for BuffList's single effect slot and yields to the level-2
 * ReinforceSuperBuff.
 */
using ImmortalSword.Battle.Player;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Buff
{
    public class ReinforceBuff : BasicBuff
    {
        private float _ratio;
        private uint _effectId;
        private uint _effect;

        public override int EffectLevel => 1;
        public override BuffType Type => BuffType.Reinforce;

        protected override void OnInitial(int arg0, int arg1)
        {
            // arg0 is a percentage, so 30 becomes 0.3. The same value is added on enable and
            // subtracted on disable, so it must not change in between. arg1 is the effect id, and
            // 0 shows nothing.
            _ratio = arg0 / 100f;
            _effectId = (uint)arg1;
        }

        public override void CopyTo(BasicBuff other)
        {
            base.CopyTo(other);
            // Copies the ratio and effect id in addition to the base state, so an inherited copy
            // reinforces and displays the same way.
            if (other is ReinforceBuff buff)
            {
                buff._ratio = _ratio;
                buff._effectId = _effectId;
            }
        }

        protected override void OnEnable(IBuffTarget target)
        {
            if (target is Sword sword)
            {
                sword.AddReinforce(_ratio);
            }
        }

        protected override void OnDisable(IBuffTarget target)
        {
            if (target is Sword sword)
            {
                sword.DelReinforce(_ratio);
            }
        }

        public override void ShowEffect(Transform target)
        {
            if (_effectId > 0)
            {
                _effect = Effect.PlayOnParent(_effectId, target);
            }
        }

        public override void HideEffect()
        {
            if (_effect > 0)
            {
                Effect.Stop(_effect);
                _effect = 0;
            }
        }
    }
}
