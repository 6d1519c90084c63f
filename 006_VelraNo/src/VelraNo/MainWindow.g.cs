// Written by hand in place of what the XAML compiler generates from MainWindow.xaml (the compiler
// runs only on Windows): load the markup, set the x:Name fields, attach the named events.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace VelraNo;

public sealed partial class MainWindow
{
    private Grid RootGrid;
    private Button CloseButton;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/VelraNo/MainWindow.xaml"));
        RootGrid = (Grid)((FrameworkElement)Content).FindName(nameof(RootGrid));
        CloseButton = (Button)RootGrid.FindName(nameof(CloseButton));
        CloseButton.Click += OnCloseClick;
    }
}
