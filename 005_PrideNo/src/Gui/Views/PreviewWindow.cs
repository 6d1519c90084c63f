using Common.Rpc.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views;

/// <summary>
/// The small window previewing an applied wallpaper: its id and the seconds of preview left (or its
/// wallpaper type); the main window keeps one and updates it in place.
/// </summary>
public sealed partial class PreviewWindow : Window
{
    private readonly TextBlock wallpaperText = new();
    private readonly TextBlock leftCountText = new();

    public ApplyedInformation ApplyedWallpaper { get; private set; }
    public int WallpaperType { get; private set; }

    public PreviewWindow(ApplyedInformation applyedWallpaper, int leftCount)
    {
        ApplyedWallpaper = applyedWallpaper;
        wallpaperText.Text = applyedWallpaper?.ApplyedId;
        leftCountText.Text = leftCount.ToString();
        Content = new StackPanel { Spacing = 8, Children = { wallpaperText, leftCountText } };
    }

    public void UpdateApplyedWallpaper(ApplyedInformation applyedWallpaper, int wallpaperType)
    {
        ApplyedWallpaper = applyedWallpaper;
        WallpaperType = wallpaperType;
        wallpaperText.Text = applyedWallpaper?.ApplyedId;
        leftCountText.Text = wallpaperType.ToString();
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
