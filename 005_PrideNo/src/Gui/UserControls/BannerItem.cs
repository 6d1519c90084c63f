using Microsoft.UI.Xaml.Controls;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// One banner of the index page (its <see cref="BannerViewModel"/>).
/// </summary>
public sealed partial class BannerItem : UserControl
{
    private BannerViewModel itemSource;

    public BannerViewModel ItemSource
    {
        get => itemSource;
        set
        {
            itemSource = value;
            DataContext = value;
        }
    }
}
