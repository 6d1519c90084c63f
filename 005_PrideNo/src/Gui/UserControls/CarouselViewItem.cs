using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// One wallpaper of the carousel list (its <see cref="CarouselItem"/>).
/// </summary>
public sealed partial class CarouselViewItem : UserControl
{
    private CarouselItem itemData;

    public CarouselItem ItemData
    {
        get => itemData;
        set
        {
            itemData = value;
            DataContext = value;
        }
    }
}
