/*
 * Shows a freeze effect on a monster target. While active, it switches off the target's feature
 * when that feature is Treat or Recovery, and switches it back on when the buff is disabled.
 */
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Enemy.Feature;
using ImmortalSword.Media;

namespace ImmortalSword.Battle.Buff
{
    public class FreezeBuff : BasicBuff
    {
        private const int EffectId = 1304;
        private uint _effect;

        public override BuffType Type => BuffType.Freeze;

        protected override void OnEnable(IBuffTarget target)
        {
            if (target is not MonsterUnit monster) return;
            _effect = Effect.PlayOnParent(EffectId, monster.transform, monster.Size);

            if (monster.FeatureType == FeatureType.Treat || monster.FeatureType == FeatureType.Recovery)
            {
                monster.SetFeatureEnable(false);
            }
        }

        protected override void OnDisable(IBuffTarget target)
        {
            // The stored handle is stopped even when the target is no longer a monster. It is then
            // reset to 0 so a reused pooled instance starts with no handle.
            if (_effect > 0)
            {
                Effect.Stop(_effect);
                _effect = 0;
            }

            if (target is MonsterUnit monster)
            {
                if (monster.FeatureType == FeatureType.Treat || monster.FeatureType == FeatureType.Recovery)
                {
                    monster.SetFeatureEnable(true);
                }
            }
        }
    }
}
