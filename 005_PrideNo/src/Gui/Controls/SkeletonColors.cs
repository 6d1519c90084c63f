namespace PrideNo.Gui.Controls;

/// <summary>
/// Colour constants of the skeleton placeholders, as "#AARRGGBB" text for ColorHelper.ToColor.
/// </summary>
static class SkeletonColors
{
    // Black at 0x0F alpha: the divider colour of 003's InfoDialog (Color.FromArgb(15, 0, 0, 0)),
    // and the 0.06 opacity the card skeleton's border uses.
    public const string DividerColor = "#0F000000";
}
