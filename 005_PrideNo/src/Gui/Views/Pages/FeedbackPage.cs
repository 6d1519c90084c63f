namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The feedback form (navigation parameter: its web address, or null).
/// </summary>
public sealed partial class FeedbackPage : WebLinkPage
{
}
