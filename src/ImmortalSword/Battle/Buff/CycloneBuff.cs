/*
 * Adds a cyclone to a monster target on enable and removes it on disable. Targets that are not
 * MonsterUnit are left untouched.
 */
using ImmortalSword.Battle.Enemy;

namespace ImmortalSword.Battle.Buff
{
    public class CycloneBuff : BasicBuff
    {
        public override BuffType Type => BuffType.Cyclone;

        protected override void OnEnable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                monster.AddCyclone();
            }
        }

        protected override void OnDisable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                monster.RemoveCyclone();
            }
        }
    }
}
