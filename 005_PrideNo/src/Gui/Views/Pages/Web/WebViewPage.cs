using PrideNo.Interface;

namespace PrideNo.Gui.Views.Pages.Web;

/// <summary>
/// A web address shown inside the main window (navigation parameter: the url). The main window
/// listens to <see cref="WebLinkPage.CloseHandler"/> to leave the page when the web content asks to close.
/// </summary>
public sealed partial class WebViewPage : WebLinkPage, IPageBack
{
}
