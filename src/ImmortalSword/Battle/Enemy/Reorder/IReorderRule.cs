namespace ImmortalSword.Battle.Enemy.Reorder
{
    /// <summary>
    /// Rearranges the units on the board; MonsterLegion then moves each unit to its new anchor.
    /// </summary>
    public interface IReorderRule
    {
        void Reorder(UnitBoard board);
    }
}
