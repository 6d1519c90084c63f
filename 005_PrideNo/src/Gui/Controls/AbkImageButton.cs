using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Controls;

/// <summary>
/// A button showing an image (MainWindow.xaml's title-bar and side buttons); without an image it
/// shows its content.
/// </summary>
public partial class AbkImageButton : Button
{
    public static readonly DependencyProperty ImageProperty =
        DependencyProperty.Register(nameof(Image), typeof(object), typeof(AbkImageButton),
            new PropertyMetadata(null, (d, e) => ((AbkImageButton)d).Content = e.NewValue));

    public object Image
    {
        get => GetValue(ImageProperty);
        set => SetValue(ImageProperty, value);
    }
}
