using Common.Rpc.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views;

/// <summary>
/// The properties of the applied wallpaper (configurable ones can be changed); the main window
/// keeps one and swaps the wallpaper in with <see cref="UpdateWallpaper"/>.
/// </summary>
public sealed partial class PropertiesConfigWindow : Window
{
    private readonly StackPanel panel = new();
    private bool auto;

    public ApplyedInformation ApplyedWallpaper { get; private set; }
    public bool Configurable { get; private set; }
    public bool FromEditor { get; private set; }

    public PropertiesConfigWindow(ApplyedInformation applyedWallpaper, string title, bool configurable, bool fromEditor, bool auto)
    {
        Title = title;
        this.auto = auto;
        Content = new ScrollViewer { Content = panel };
        UpdateWallpaper(applyedWallpaper, configurable, fromEditor);
    }

    public void UpdateWallpaper(ApplyedInformation applyedWallpaper, bool configurable, bool fromEditor)
    {
        ApplyedWallpaper = applyedWallpaper;
        Configurable = configurable;
        FromEditor = fromEditor;
        // What the property helper hands over, each under its own name (the window's texts are not in the code).
        panel.Children.Clear();
        foreach (var (name, value) in new (string, object)[]
                 {
                     (nameof(applyedWallpaper.ApplyedId), applyedWallpaper.ApplyedId), (nameof(applyedWallpaper.Window), applyedWallpaper.Window),
                     (nameof(applyedWallpaper.Format), applyedWallpaper.Format), (nameof(applyedWallpaper.WallpaperDir), applyedWallpaper.WallpaperDir),
                     (nameof(Configurable), configurable), (nameof(FromEditor), fromEditor), (nameof(auto), auto)
                 })
        {
            panel.Children.Add(new TextBlock { Text = $"{name}: {value}" });
        }
        panel.IsHitTestVisible = configurable;
    }
}
