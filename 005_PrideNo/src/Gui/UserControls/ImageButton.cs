/*
 * Swaps a single Image between per-state sources from pointer and enabled-state events. A state
 * with no source set falls back to the normal image.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// A button drawn as an image per state: normal, pointer over, pressed, disabled.
/// </summary>
public sealed partial class ImageButton : Button
{
    private readonly Image image = new();
    private ImageSource normalImage;

    public ImageButton()
    {
        Content = image;
        PointerEntered += (_, _) => Show(HoverImage);
        PointerExited += (_, _) => Show(normalImage);
        PointerPressed += (_, _) => Show(PressedImage);
        // Release goes back to the hover image, not the normal one.
        PointerReleased += (_, _) => Show(HoverImage);
        // Re-enabling shows the normal image even while the pointer is over the button.
        IsEnabledChanged += (_, _) => Show(IsEnabled ? normalImage : DisabledImage);
    }

    public ImageSource NormalImage
    {
        get => normalImage;
        set
        {
            normalImage = value;
            Show(value);
        }
    }

    public ImageSource HoverImage { get; set; }

    public ImageSource PressedImage { get; set; }

    public ImageSource DisabledImage { get; set; }

    public Stretch ImageStretch
    {
        get => image.Stretch;
        set => image.Stretch = value;
    }

    private void Show(ImageSource source)
    {
        // With only NormalImage set, every state shows it; if normalImage is also null, the image
        // is cleared.
        image.Source = source ?? normalImage;
    }
}
