/*
 * Switches off a monster target's feature whatever its type and plays the seal effect on it.
 * Disabling switches the feature back on and stops the effect.
 */
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;

namespace ImmortalSword.Battle.Buff
{
    public class SealBuff : BasicBuff
    {
        private const int EffectId = 1306;
        private uint _effect;

        public override BuffType Type => BuffType.Seal;

        protected override void OnEnable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                monster.SetFeatureEnable(false);
                _effect = Effect.PlayOnParent(EffectId, monster.transform, monster.Size);
            }
        }

        protected override void OnDisable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                monster.SetFeatureEnable(true);
            }

            // Targets that are not monsters never start an effect, so the handle stays 0 and
            // nothing is stopped.
            if (_effect > 0)
            {
                Effect.Stop(_effect);
                _effect = 0;
            }
        }
    }
}
