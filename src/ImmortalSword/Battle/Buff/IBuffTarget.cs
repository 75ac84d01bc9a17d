namespace ImmortalSword.Battle.Buff
{
    /// <summary>
    /// Marks what a BuffList can hold buffs for; buffs test the concrete type themselves.
    /// </summary>
    public interface IBuffTarget
    {
    }
}
