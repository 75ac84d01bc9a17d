/*
 * Calls UseHitHurt(true) on a monster target when enabled. On disable it calls UseHitHurt(false)
 * and then sets the monster's parent HP to 0.
 */
using ImmortalSword.Battle.Enemy;

namespace ImmortalSword.Battle.Buff
{
    public class ReviveBuff : BasicBuff
    {
        public override BuffType Type => BuffType.Revive;

        protected override void OnEnable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                monster.UseHitHurt(true);
            }
        }

        protected override void OnDisable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                monster.UseHitHurt(false);
                monster.SetParentHp(0);
            }
        }
    }
}
