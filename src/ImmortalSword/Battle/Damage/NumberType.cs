/*
 * Selects the sign DamageFactory shows: "+" for Treat, "-" for Hurt.
 */
namespace ImmortalSword.Battle.Damage
{
    public enum NumberType
    {
        Hurt,
        Treat,
    }
}
