using Common.Rpc.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views;

/// <summary>
/// The small window previewing an applied wallpaper (with the count of previews left, or its
/// wallpaper type); the main window keeps one and updates it in place.
/// </summary>
public sealed partial class PreviewWindow : Window
{
    private readonly TextBlock leftCountText = new();

    public ApplyedInformation ApplyedWallpaper { get; private set; }
    public int WallpaperType { get; private set; }

    public PreviewWindow(ApplyedInformation applyedWallpaper, int leftCount)
    {
        ApplyedWallpaper = applyedWallpaper;
        leftCountText.Text = leftCount.ToString();
        Content = new Grid { Children = { leftCountText } };
    }

    public void UpdateApplyedWallpaper(ApplyedInformation applyedWallpaper, int wallpaperType)
    {
        ApplyedWallpaper = applyedWallpaper;
        WallpaperType = wallpaperType;
    }

    /// <summary>
    /// Fades the window out before the main window closes it for the next preview.
    /// </summary>
    public void StartWindTransition()
    {
        if (Content is UIElement root)
        {
            root.Opacity = 0;
        }
    }
}
