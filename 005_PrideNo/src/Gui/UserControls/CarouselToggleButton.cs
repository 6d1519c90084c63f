using Microsoft.UI.Xaml.Controls.Primitives;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// The carousel on/off switch; IsChecked is a plain bool (the XAML type information sets it so).
/// </summary>
public sealed partial class CarouselToggleButton : ToggleButton
{
    public new bool IsChecked
    {
        get => base.IsChecked == true;
        set => base.IsChecked = value;
    }
}
