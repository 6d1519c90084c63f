using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// The body of the choose-screen dialog: the screens to apply a wallpaper to.
/// </summary>
public sealed partial class ChooseScreenDialogControl : UserControl
{
    public ChooseScreenDialogControl()
    {
        DataContext = new ChooseScreenViewModel();
        Content = new ListView();
    }
}
