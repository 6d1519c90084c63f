using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// The body of the choose-screen dialog: the screens to apply a wallpaper to (one screen or all of
/// them spanned), the monitor for one screen, and the lock-screen tip of
/// <see cref="ChooseScreenViewModel"/>; the dialog's confirm saves the choice.
/// </summary>
public sealed partial class ChooseScreenDialogControl : UserControl
{
    public ChooseScreenDialogControl()
    {
        InitializeComponent();
        DataContext = new ChooseScreenViewModel();
    }
}
