// Written by hand in place of what the XAML compiler generates from MinePage.xaml (the compiler runs only on
// Windows): load the markup, set the x:Name fields.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages;

public sealed partial class MinePage
{
    private Frame contentFrame;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/MinePage.xaml"));
        contentFrame = (Frame)FindName(nameof(contentFrame));
    }
}
