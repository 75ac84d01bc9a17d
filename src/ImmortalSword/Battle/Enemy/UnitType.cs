namespace ImmortalSword.Battle.Enemy
{
    /// <summary>
    /// Values of UnitData.type; they double as bit positions in Unit.IsType masks.
    /// </summary>
    public enum UnitType
    {
        Normal = 0,
        Boss = 1,
        Elite = 2,
        Prop = 3,
    }
}
