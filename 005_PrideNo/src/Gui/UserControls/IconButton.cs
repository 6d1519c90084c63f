using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// A button with a glyph and a text; the glyph changes to HoverIcon while the pointer is over it.
/// IsClosable adds a close glyph, IsLightGrey dims it.
/// </summary>
public sealed partial class IconButton : Button
{
    private readonly FontIcon icon = new();
    private readonly Image bigIcon = new() { Width = 24, Height = 24, Visibility = Visibility.Collapsed };
    private readonly TextBlock text = new() { VerticalAlignment = VerticalAlignment.Center };
    private readonly FontIcon close = new() { Glyph = "\uE711", Visibility = Visibility.Collapsed };
    private string normalIcon;
    private bool isLightGrey;

    public IconButton()
    {
        var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4 };
        panel.Children.Add(bigIcon);
        panel.Children.Add(icon);
        panel.Children.Add(text);
        panel.Children.Add(close);
        Content = panel;
        PointerEntered += (_, _) => { if (!string.IsNullOrEmpty(HoverIcon)) icon.Glyph = HoverIcon; };
        PointerExited += (_, _) => icon.Glyph = normalIcon ?? string.Empty;
    }

    public string Icon
    {
        get => normalIcon;
        set
        {
            normalIcon = value;
            icon.Glyph = value ?? string.Empty;
        }
    }

    public string HoverIcon { get; set; }

    public string Text
    {
        get => text.Text;
        set => text.Text = value ?? string.Empty;
    }

    public bool IsClosable
    {
        get => close.Visibility == Visibility.Visible;
        set => close.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
    }

    public bool IsLightGrey
    {
        get => isLightGrey;
        set
        {
            isLightGrey = value;
            Opacity = value ? 0.6 : 1;
        }
    }

    /// <summary>An image (link or file) shown before the text in place of nothing; empty hides it.</summary>
    public string BigIconImageSource
    {
        get => (bigIcon.Source as Microsoft.UI.Xaml.Media.Imaging.BitmapImage)?.UriSource?.ToString();
        set
        {
            bigIcon.Source = string.IsNullOrEmpty(value) ? null : new Microsoft.UI.Xaml.Media.Imaging.BitmapImage(new System.Uri(value));
            bigIcon.Visibility = bigIcon.Source is null ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
