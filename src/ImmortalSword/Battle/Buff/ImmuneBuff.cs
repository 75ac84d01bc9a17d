/*
 * Both hooks are empty, so enabling or disabling this buff changes nothing beyond what the base
 * class does.
 */
namespace ImmortalSword.Battle.Buff
{
    public class ImmuneBuff : BasicBuff
    {
        public override BuffType Type => BuffType.Immune;

        protected override void OnEnable(IBuffTarget target)
        {
        }

        protected override void OnDisable(IBuffTarget target)
        {
        }
    }
}
