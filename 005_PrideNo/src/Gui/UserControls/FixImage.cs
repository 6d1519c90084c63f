using System;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// An image from an address that falls back to DefaultSource while Source is empty or fails to load.
/// OriginalSource keeps the address first given.
/// </summary>
public sealed partial class FixImage : UserControl
{
    private readonly Image image = new();
    private string source;
    private string defaultSource;

    public FixImage()
    {
        Content = image;
        image.ImageFailed += (_, _) => Show(defaultSource);
    }

    public string DefaultSource
    {
        get => defaultSource;
        set
        {
            defaultSource = value;
            if (string.IsNullOrEmpty(source)) Show(value);
        }
    }

    public string Source
    {
        get => source;
        set
        {
            source = value;
            OriginalSource ??= value;
            Show(string.IsNullOrEmpty(value) ? defaultSource : value);
        }
    }

    public string OriginalSource { get; set; }

    private void Show(string address)
    {
        image.Source = Uri.TryCreate(address, UriKind.Absolute, out var uri) ? new BitmapImage(uri) : null;
    }
}
