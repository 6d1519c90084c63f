using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

/// <summary>
/// A wallpaper entry shown in a flyout. Only the cover size is used (TransitionImageHelper.GetGifCover
/// asks for covers of this size); the layout itself is not in the repository.
/// </summary>
public sealed partial class FlyoutWallpaperItem : UserControl
{
    // Placeholder size: the image area of the wallpaper-card skeleton (AnimatedVisuals/CardLoading.cs).
    private const int CoverWidth = 274;
    private const int CoverHeight = 155;

    public static int ImageWidth() => CoverWidth;

    public static int ImageHeight() => CoverHeight;
}
