// Written by hand in place of what the XAML compiler generates from GuestsPage.xaml (the compiler runs
// only on Windows): load the markup, set the x:Name fields, attach the page's handlers.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages;

public sealed partial class GuestsPage
{
    private CheckBox VerifiedBox;
    private GridView WorksGrid;
    private Button RetryButton;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/GuestsPage.xaml"));
        VerifiedBox = (CheckBox)FindName(nameof(VerifiedBox));
        WorksGrid = (GridView)FindName(nameof(WorksGrid));
        RetryButton = (Button)FindName(nameof(RetryButton));
        WorksGrid.ItemClick += OnWorkClick;
    }
}
