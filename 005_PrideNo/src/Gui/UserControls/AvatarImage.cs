/*
 * Shows an image from an absolute address, cropped to fill an ellipse. Setting Source rebuilds the
 * brush's image each time.
 */
using System;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// A user's avatar (address) in a circle.
/// </summary>
public partial class AvatarImage : UserControl
{
    private readonly ImageBrush brush = new() { Stretch = Stretch.UniformToFill };
    private string source;

    public AvatarImage()
    {
        Content = new Microsoft.UI.Xaml.Shapes.Ellipse { Fill = brush };
    }

    public string Source
    {
        get => source;
        set
        {
            source = value;
            // A relative, malformed or null address clears the image instead of throwing, while
            // Source still returns the raw string.
            brush.ImageSource = Uri.TryCreate(value, UriKind.Absolute, out var uri) ? new BitmapImage(uri) : null;
        }
    }
}
