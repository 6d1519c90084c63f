namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The user's unpublished wallpapers.
/// </summary>
public sealed partial class DraftPage : WebLinkPage
{
}
