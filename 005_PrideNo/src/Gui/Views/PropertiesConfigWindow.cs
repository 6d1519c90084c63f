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
        Content = panel;
        UpdateWallpaper(applyedWallpaper, configurable, fromEditor);
    }

    public void UpdateWallpaper(ApplyedInformation applyedWallpaper, bool configurable, bool fromEditor)
    {
        ApplyedWallpaper = applyedWallpaper;
        Configurable = configurable;
        FromEditor = fromEditor;
        panel.IsHitTestVisible = configurable;
    }
}
