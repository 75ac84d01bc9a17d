using ImmortalSword.Battle.Enemy;

namespace ImmortalSword.Battle.Buff
{
    /// <summary>
    /// Makes a monster see-through (its collider becomes a trigger) while the buff lasts.
    /// </summary>
    public class AlphaBuff : BasicBuff
    {
        public override BuffType Type => BuffType.Alpha;

        protected override void OnEnable(IBuffTarget target)
        {
            (target as MonsterUnit)?.AddAlpha();
        }

        protected override void OnDisable(IBuffTarget target)
        {
            (target as MonsterUnit)?.RemoveAlpha();
        }
    }
}
