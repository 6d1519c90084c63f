namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The user's wallet and payments (navigation parameter: the query of the wallet link).
/// </summary>
public sealed partial class WalletPage : WebLinkPage
{
}
