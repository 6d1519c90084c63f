// Written by hand in place of what the XAML compiler generates from TipsItem.xaml (the compiler runs only
// on Windows): load the markup, set the x:Name fields, attach the handlers.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

public sealed partial class TipsItem
{
    private TextBlock WallpaperTeitle;
    private TextBlock btn_id;
    private Image image;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/UserControls/TipsItem.xaml"));
        WallpaperTeitle = (TextBlock)FindName(nameof(WallpaperTeitle));
        btn_id = (TextBlock)FindName(nameof(btn_id));
        image = (Image)FindName(nameof(image));
        ((Grid)Content).Tapped += Grid_Tapped;
    }
}
