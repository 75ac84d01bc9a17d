/*
 * Adds a reinforce ratio to a sword while active and shows a fixed effect. Its EffectLevel of 2
 * outranks ReinforceBuff, so BuffList shows this effect instead of a level-1 one on the same
 * sword.
 */
using ImmortalSword.Battle.Player;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Buff
{
    public class ReinforceSuperBuff : BasicBuff
    {
        private const int EffectId = 1104;

        private float _ratio;
        private uint _effect;

        public override int EffectLevel => 2;
        public override BuffType Type => BuffType.ReinforceSuper;

        protected override void OnInitial(int arg0, int arg1)
        {
            // arg0 is a percentage, so 50 becomes 0.5, and arg1 is ignored. The ratio added on
            // enable is the same one subtracted on disable.
            _ratio = arg0 / 100f;
        }

        public override void CopyTo(BasicBuff other)
        {
            base.CopyTo(other);
            // Carries the ratio over so an inherited copy adds the same reinforce.
            if (other is ReinforceSuperBuff buff)
            {
                buff._ratio = _ratio;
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
            _effect = Effect.PlayOnParent(EffectId, target);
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
