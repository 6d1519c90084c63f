namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The creator centre.
/// </summary>
public sealed partial class CreatorPage : WebLinkPage
{
}
