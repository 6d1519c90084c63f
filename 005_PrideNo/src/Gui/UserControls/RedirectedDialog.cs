using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// A content dialog shown on the given XamlRoot (another window's, or the main window's), with a
/// subtitle under its title.
/// </summary>
public partial class RedirectedDialog : ContentDialog
{
    public RedirectedDialog(XamlRoot xamlRoot)
    {
        XamlRoot = xamlRoot;
    }

    public string Subtitle { get; set; }
}
