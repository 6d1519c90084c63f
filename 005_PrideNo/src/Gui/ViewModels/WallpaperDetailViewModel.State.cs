using Common.Rpc.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Events;
using PrideNo.Models;
using PrideNo.Services;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// The detail page's core state, which the other parts of this class read and write: whether the
/// wallpaper is in use, whether it is downloading or extracting, the download item, the key and
/// the applied record of the last apply, and what to do once the download is done.
/// </summary>
public partial class WallpaperDetailViewModel
{
    [ObservableProperty]
    private bool _isInUse;

    [ObservableProperty]
    private bool _downloadingOrExtracting;

    /// <summary>
    /// IsInUse or DownloadingOrExtracting, kept by OnPropertyChanged.
    /// </summary>
    [ObservableProperty]
    private bool _downloadingOrExtractingOrInUse;

    [ObservableProperty]
    private DownloadItemViewModel? _downloadViewModel;

    [ObservableProperty]
    private bool _railHidden;

    /// <summary>
    /// The per-wallpaper key the server hands out for this wallpaper; fetched before each
    /// extract or apply while empty.
    /// </summary>
    private string EncryptKey;

    private ApplyedInformation Applyed;

    private bool IsLiveWallpaper;
    private bool IsStaticWallpaper;
    private bool IsScreenSaver;
    private bool IsFuture;

    /// <summary>
    /// False while the property window is being opened (OnShowWallpaperProperty).
    /// </summary>
    private bool WpUIReady = true;

    /// <summary>
    /// The apply that waits for the download: SetWallpaperToDesktopAsync and
    /// SetLiveWallpaperToDesktopAsync mark it with IsStaticWallpaper/IsLiveWallpaper,
    /// SetScreenSaverAsync with IsScreenSaver; DownloadAndExtract reads and clears it.
    /// </summary>
    private bool mbSetDesktopWallpaperWhenDownloaded
    {
        get => IsStaticWallpaper || IsLiveWallpaper;
        set => IsStaticWallpaper = IsLiveWallpaper = value;
    }

    private bool mbSetScreensaverWhenDownloaded
    {
        get => IsScreenSaver;
        set => IsScreenSaver = value;
    }

    private bool mbSetLockscreenWhenDownloaded;
    private bool mbUpdateEncryptIHUToolWhenDownloanded;

    /// <summary>
    /// Puts the text on the clipboard (the copy-id and copy-info commands).
    /// </summary>
    private void CopyTextToClipboard(string text)
    {
        var package = new Windows.ApplicationModel.DataTransfer.DataPackage();
        package.SetText(text);
        Windows.ApplicationModel.DataTransfer.Clipboard.SetContent(package);
    }

    private void OnDownloadProgress(object? sender, int progress)
    {
        App.GetService<EventBusService>().PostEvent(new DownloadActionEvent(Id, DownloadAction.downloading));
    }

    /// <summary>
    /// The finished package is moved into its package folder, then added to the carousel
    /// (CarouselDownload) or extracted and applied as the pending flags ask (DownloadAndExtract).
    /// </summary>
    private void OnDownloadFinished(object? sender, DownloadItemViewModel item)
    {
        App.GetService<EventBusService>().PostEvent(new DownloadActionEvent(Id, DownloadAction.finished));
        if (item.Extra is WallpaperInfo info)
        {
            App.GetService<DownloadManagerViewModel>().MoveToPackageFolder(item, info.FileMD5);
        }
        if (mbAddToCarouselWhenDownloaded)
        {
            mbAddToCarouselWhenDownloaded = false;
            App.GetService<DownloadManagerViewModel>().CleanDownloadViewModel(item);
            DownloadViewModel = null;
            DownloadingOrExtracting = false;
            _ = AddToCarouselAsync();
            return;
        }
        DownloadAndExtract(item);
    }
}
