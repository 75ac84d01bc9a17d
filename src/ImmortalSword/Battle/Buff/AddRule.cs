namespace ImmortalSword.Battle.Buff
{
    /// <summary>
    /// The stacking table: how an incoming buff meets one already on the target.
    /// </summary>
    public class AddRule
    {
        public AddResult Check(BuffType incoming, BuffType existing)
        {
            // Immune keeps debuffs off, and an incoming Immune clears the ones already there.
            if (existing == BuffType.Immune && IsDebuff(incoming))
            {
                return AddResult.Reject;
            }
            if (incoming == BuffType.Immune && IsDebuff(existing))
            {
                return AddResult.Remove;
            }
            if (incoming != existing)
            {
                return AddResult.Accept;
            }
            // Halo buffs come one per halo group, so overlapping halos stack instead of renewing.
            return IsHalo(incoming) ? AddResult.Accept : AddResult.Reset;
        }

        private static bool IsDebuff(BuffType type)
        {
            return type == BuffType.Burn || type == BuffType.Freeze || type == BuffType.Seal;
        }

        private static bool IsHalo(BuffType type)
        {
            return type == BuffType.Alpha || type == BuffType.Cyclone;
        }
    }
}
