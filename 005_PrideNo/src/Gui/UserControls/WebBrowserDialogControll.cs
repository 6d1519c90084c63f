using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// The body of the custom-window dialog: a web page.
/// </summary>
public sealed partial class WebBrowserDialogControll : UserControl
{
    public WebBrowserDialogControll()
    {
        Content = new WebView2();
    }
}
