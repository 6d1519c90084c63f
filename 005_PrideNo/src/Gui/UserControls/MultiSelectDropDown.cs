using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// A filter's drop-down of options where several can be chosen: its <see cref="ViewModel"/> is loaded
/// with the filter item set as <see cref="ItemSource"/>.
/// </summary>
public sealed partial class MultiSelectDropDown : UserControl
{
    private WallpaperFilterItemViewModel itemSource;

    public MultiSelectFilterViewModel ViewModel { get; } = new();

    public WallpaperFilterItemViewModel ItemSource
    {
        get => itemSource;
        set
        {
            itemSource = value;
            ViewModel.LoadData(value);
            DataContext = ViewModel;
        }
    }
}
