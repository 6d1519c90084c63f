namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The feedback form (navigation parameter: its web address, or null for the environment's feedback address).
/// </summary>
public sealed partial class FeedbackPage : WebLinkPage
{
    protected override string? DefaultUrl => Common.App.AppEnviroments.FeedbackUrl;
}
