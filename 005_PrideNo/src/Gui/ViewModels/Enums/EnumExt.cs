namespace PrideNo.Gui.ViewModels.Enums;

/// <summary>
/// Fixed values of the home view (IndexViewModel). The data is not in the repository: each
/// value is a placeholder made from its own name.
/// </summary>
internal static class EnumExt
{
    /// <summary>The category id of the single "All" tab shown when no categories are known.</summary>
    public const string All = nameof(EnumExt) + "." + nameof(All);
}
