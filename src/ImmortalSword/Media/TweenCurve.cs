namespace ImmortalSword.Media
{
    /// <summary>
    /// The public twin of TweenPrefab's curve choice, in the same order; Lua passes the int.
    /// </summary>
    public enum TweenCurve
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }
}
