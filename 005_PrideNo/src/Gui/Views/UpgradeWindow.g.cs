// Written by hand in place of what the XAML compiler generates from UpgradeWindow.xaml (the compiler runs only
// on Windows): load the markup, set the x:Name fields, attach the handlers.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views;

public sealed partial class UpgradeWindow
{
    private Grid mainGrid;
    private Frame contentFrame;
    private Button closeButton;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/UpgradeWindow.xaml"));
        mainGrid = (Grid)Content;
        contentFrame = (Frame)mainGrid.FindName(nameof(contentFrame));
        closeButton = (Button)mainGrid.FindName(nameof(closeButton));
        mainGrid.Loaded += MainGrid_Loaded;
        mainGrid.SizeChanged += MainGrid_SizeChanged;
        closeButton.Click += CloseButton_Click;
    }
}
