namespace ImmortalSword.Battle.Enemy
{
    /// <summary>
    /// Border shapes; each name is the border prefab's asset name.
    /// </summary>
    public enum ShapeType
    {
        Circle,
        Square,
        Triangle,
        Pentagon,
        Hexagon,
    }
}
