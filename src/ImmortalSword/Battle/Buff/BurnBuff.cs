/*
 * Damages a monster on each trigger by a fraction of its maximum HP and shows a burn effect on it
 * while active. It also switches off the monster's feature while burning if that feature is Alpha.
 */
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Battle.Enemy.Feature;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Buff
{
    public class BurnBuff : BasicBuff
    {
        private const int EffectId = 1303;

        private float _bleedRatio;
        private uint _effect;

        public override BuffType Type => BuffType.Burn;

        protected override void OnInitial(int arg0, int arg1)
        {
            // arg0 is a percentage, so 5 becomes 0.05.
            _bleedRatio = arg0 / 100f;
        }

        protected override void OnEnable(IBuffTarget target)
        {
            var monster = target as MonsterUnit;
            if (monster == null) return;
            _effect = Effect.PlayOnParent(EffectId, monster.transform, monster.Size);

            if (monster.FeatureType == FeatureType.Alpha)
            {
                monster.SetFeatureEnable(false);
            }
        }

        protected override void OnDisable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                if (monster.FeatureType == FeatureType.Alpha)
                {
                    monster.SetFeatureEnable(true);
                }
            }

            // A handle of 0 means no effect is playing, so the stop is skipped for targets that
            // are not monsters.
            if (_effect > 0)
            {
                Effect.Stop(_effect);
                _effect = 0;
            }
        }

        protected override void OnTrigger(IBuffTarget target)
        {
            var monster = target as MonsterUnit;
            if (monster == null) return;

            // With MaxHp 2000 and a ratio of 0.05 this deals 100 damage; the cast truncates any
            // fraction.
            var hp = (int)(monster.MaxHp * _bleedRatio);
            BattleSystem.FightingRule.HurtMonster(monster, hp);
        }
    }
}
