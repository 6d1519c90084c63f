// Written by hand in place of what the XAML compiler generates from ChooseScreenDialogControl.xaml (the
// compiler runs only on Windows): load the markup (it names no element and no event).
using System;
using Microsoft.UI.Xaml;

namespace PrideNo.Gui.UserControls;

public sealed partial class ChooseScreenDialogControl
{
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/UserControls/ChooseScreenDialogControl.xaml"));
    }
}
