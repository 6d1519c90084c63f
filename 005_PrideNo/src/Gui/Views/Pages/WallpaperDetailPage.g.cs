// Written by hand in place of what the XAML compiler generates from WallpaperDetailPage.xaml (the compiler
// runs only on Windows): load the markup, set the x:Name fields, attach the page's handlers.
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PrideNo.Gui.Views.Pages;

public sealed partial class WallpaperDetailPage
{
    private StackPanel InfoPanel;
    private CheckBox InUseBox;
    private Button ApplyDesktopButton;
    private Button ApplyLockScreenButton;
    private Button ScreenSaverButton;
    private Button CarouselButton;
    private Button CancelCarouselButton;
    private Button PreviewButton;
    private Button DesktopPreviewButton;
    private Button LockScreenPreviewButton;
    private Button SendToPhoneButton;
    private Button PropertyButton;
    private Button DownloadButton;
    private Button DownloadCurrentButton;
    private Button PreCheckDownloadButton;
    private Button CancelDownloadButton;
    private Button OpenFolderButton;
    private Button OpenFileButton;
    private Button CopyInfoButton;
    private Button CopyIdButton;
    private bool _contentLoaded;

    public void InitializeComponent()
    {
        if (_contentLoaded) return;
        _contentLoaded = true;
        Application.LoadComponent(this, new Uri("ms-appx:///src/Gui/Views/Pages/WallpaperDetailPage.xaml"));
        InfoPanel = (StackPanel)FindName(nameof(InfoPanel));
        InUseBox = (CheckBox)FindName(nameof(InUseBox));
        ApplyDesktopButton = (Button)FindName(nameof(ApplyDesktopButton));
        ApplyLockScreenButton = (Button)FindName(nameof(ApplyLockScreenButton));
        ScreenSaverButton = (Button)FindName(nameof(ScreenSaverButton));
        CarouselButton = (Button)FindName(nameof(CarouselButton));
        CancelCarouselButton = (Button)FindName(nameof(CancelCarouselButton));
        PreviewButton = (Button)FindName(nameof(PreviewButton));
        DesktopPreviewButton = (Button)FindName(nameof(DesktopPreviewButton));
        LockScreenPreviewButton = (Button)FindName(nameof(LockScreenPreviewButton));
        SendToPhoneButton = (Button)FindName(nameof(SendToPhoneButton));
        PropertyButton = (Button)FindName(nameof(PropertyButton));
        DownloadButton = (Button)FindName(nameof(DownloadButton));
        DownloadCurrentButton = (Button)FindName(nameof(DownloadCurrentButton));
        PreCheckDownloadButton = (Button)FindName(nameof(PreCheckDownloadButton));
        CancelDownloadButton = (Button)FindName(nameof(CancelDownloadButton));
        OpenFolderButton = (Button)FindName(nameof(OpenFolderButton));
        OpenFileButton = (Button)FindName(nameof(OpenFileButton));
        CopyInfoButton = (Button)FindName(nameof(CopyInfoButton));
        CopyIdButton = (Button)FindName(nameof(CopyIdButton));
        ScreenSaverButton.Click += OnScreenSaverClick;
        PropertyButton.Click += OnPropertyClick;
    }
}
