using FairyGUI;

/// <summary>
/// The project's FairyGUI packages (under StreamingAssets/UI) and the extension classes of their components.
/// </summary>
public static class ComponentExts
{
    /// <summary>
    /// The package of the version update screens; UINoticeTip builds its window from it.
    /// </summary>
    public static readonly string VersionUpdate = "VersionUpdate";

    public static readonly string Loading = "Loading";

    public static readonly string Battle = "Battle";

    /// <summary>
    /// Registers the extension classes; components created afterwards are built as these classes.
    /// </summary>
    public static void RegisterExts()
    {
        UIObjectFactory.SetPackageItemExtension("ui://" + Loading + "/LoadingComponent", typeof(LoadingComponent));
        UIObjectFactory.SetPackageItemExtension("ui://" + Battle + "/ItemFlyTextComponent", typeof(ItemFlyTextComponent));
        UIObjectFactory.SetPackageItemExtension("ui://" + Battle + "/ProBarHPComponent", typeof(ProBarHPComponent));
        UIObjectFactory.SetPackageItemExtension("ui://" + VersionUpdate + "/UINoticeTipComponent", typeof(UINoticeTipComponent));
    }
}
