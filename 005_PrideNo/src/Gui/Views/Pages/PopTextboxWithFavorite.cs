using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Windows.Foundation;
using Windows.System;

namespace PrideNo.Gui.Views.Pages;

/// <summary>
/// The main window's search text box: Enter submits the text as a query.
/// </summary>
public partial class PopTextboxWithFavorite : TextBox
{
    public event TypedEventHandler<PopTextboxWithFavorite, string> QuerySubmitted;

    public PopTextboxWithFavorite()
    {
        KeyDown += OnKeyDown;
    }

    public int Length()
    {
        return Text?.Length ?? 0;
    }

    private void OnKeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            QuerySubmitted?.Invoke(this, Text);
        }
    }
}
