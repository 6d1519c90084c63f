using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// A combo box of carousel choices that shows DisplayText as its placeholder.
/// </summary>
public sealed partial class CarouselComboBox : ComboBox
{
    public string DisplayText
    {
        get => PlaceholderText;
        set => PlaceholderText = value;
    }
}
