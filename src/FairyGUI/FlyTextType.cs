namespace FairyGUI
{
    /// <summary>
    /// The kind of a fly text popup; each value is the page index of ItemFlyTextComponent's "ctr_Type"
    /// controller (Battle package), which picks the popup's look.
    /// </summary>
    public enum FlyTextType
    {
        Normal = 0,
        Crit = 1,
        Heal = 2,
        Miss = 3
    }
}
