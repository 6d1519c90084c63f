using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages.Mine;

/// <summary>
/// The user's uploaded wallpapers and their review state.
/// </summary>
public sealed partial class MineUpdatePage : Page
{
    public MineUpdatePage()
    {
        Content = new Frame();
    }
}
