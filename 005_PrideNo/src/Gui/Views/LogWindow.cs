using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views;

/// <summary>
/// The client's log viewer, opened from the main window.
/// </summary>
public sealed partial class LogWindow : Window
{
    public LogWindow()
    {
        Content = new ListView();
    }
}
