/*
 * Lists the buff kinds that AddRule compares. None is the default value 0, and Immune keeps Burn,
 * Freeze and Seal off.
 */
namespace ImmortalSword.Battle.Buff
{
    public enum BuffType
    {
        None,
        Alpha,
        Burn,
        Freeze,
        Seal,
        Reinforce,
        ReinforceSuper,
        ReinforceAll,
        ReinforceExtra,
        ReinforceNormal,
        Shield,
        Iron,
        Cyclone,
        Revive,
        Coin,
        DarkCloud,
        Separation,
        Charm,
        Sprint,
        Immune,
    }
}
