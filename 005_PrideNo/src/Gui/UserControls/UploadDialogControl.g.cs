// Written by hand in place of what the XAML compiler generates from UploadDialogControl.xaml (the compiler runs
// only on Windows): load the markup, set the x:Name fields, attach the events.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.UserControls;

public sealed partial class UploadDialogControl
{
    private Button addButton;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/UserControls/UploadDialogControl.xaml"));
        addButton = (Button)FindName(nameof(addButton));
        addButton.Click += OnAddClick;
    }
}
