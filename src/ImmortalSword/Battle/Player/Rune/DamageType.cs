/*
 * Rune damage kinds, numbered from 0 in declaration order.
 */
namespace ImmortalSword.Battle.Player.Rune
{
    public enum DamageType
    {
        Constant,
        Percent,
        Fatal,
        AveragePercent,
    }
}
