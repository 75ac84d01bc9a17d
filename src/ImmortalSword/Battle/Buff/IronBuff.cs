/*
 * Gives a monster target the IronBoss border if it is a boss and the Iron border otherwise.
 * Disabling resets the border to Normal in both cases.
 */
using ImmortalSword.Battle.Enemy;

namespace ImmortalSword.Battle.Buff
{
    public class IronBuff : BasicBuff
    {
        public override BuffType Type => BuffType.Iron;

        protected override void OnEnable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                monster.SetBorderType(monster.IsBoss ? BorderType.IronBoss : BorderType.Iron);
            }
        }

        protected override void OnDisable(IBuffTarget target)
        {
            if (target is MonsterUnit monster)
            {
                monster.SetBorderType(BorderType.Normal);
            }
        }
    }
}
