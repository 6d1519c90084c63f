using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Models;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Helpers;
using PrideNo.Models;
using Serilog;
using WallpaperType = Common.Consts.WallpaperType;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// The apply steps the other parts of this class call (.Commands, .Infoflow and .Carousel;
/// .DownloadAndPreview StartWallpaperApply, .ApplyDownloaded ApplyWallpaperCoreAsync).
/// </summary>
public partial class WallpaperDetailViewModel
{
    /// <summary>
    /// Set by CarouselDownload: once the package is downloaded, it is added to the carousel.
    /// </summary>
    private bool mbAddToCarouselWhenDownloaded;

    /// <summary>
    /// False for a wallpaper that cannot be applied: invalid data or off the shelf. A null info
    /// passes, so the caller reports it as not found.
    /// </summary>
    private bool CanApplyWallpaper(WallpaperInfo? info)
    {
        if (info == null)
        {
            return true;
        }
        if (!info.IsDataValid() || !info.Obtainable)
        {
            Log.Warning("[WallpaperDetailViewModel] wallpaper {Id} cannot be applied", Id);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies the wallpaper: login (or visitor login) and the screen choice first
    /// (PreCheckAndApplyWallpaper), then ApplyWallpaperToDisplayAsync.
    /// </summary>
    private Task<ApplyResult> ApplyWallpaperAsync(WallpaperInfo info)
    {
        return PreCheckAndApplyWallpaper(info);
    }

    /// <summary>
    /// Applies to the chosen displays: scene wallpapers as live wallpapers, others as static
    /// ones. Either asks the server for the wallpaper's key first and stops on its refusal.
    /// </summary>
    private Task<ApplyResult> ApplyWallpaperToDisplayAsync(WallpaperInfo info)
    {
        return info.Format.IsSceneWallpaperType()
            ? SetLiveWallpaperToDesktopAsync(info)
            : SetWallpaperToDesktopAsync(info);
    }

    /// <summary>
    /// Sets the extracted main file of the package as the wallpaper.
    /// </summary>
    private async void StartWallpaper(string id, string mainFilePath, WallpaperType format, string resolution, WallpaperInfo info)
    {
        var result = await WallpaperSetHelper.DoSetNormalWallpaperWithExceptionRetry(id, format, mainFilePath, false,
            new Dictionary<string, object>());
        if (result != null)
        {
            Applyed = result.Applyed ?? Applyed;
        }
    }

    /// <summary>
    /// Downloads the package to add it to the carousel (AddToCarouselAsync) when done.
    /// </summary>
    [RelayCommand]
    private async Task CarouselDownload(WallpaperInfo info)
    {
        mbAddToCarouselWhenDownloaded = true;
        await DownloadCurrentWallpaper(info);
    }

    /// <summary>
    /// Lock-screen apply (the legacy BackendApiHandler.ApplyDesklockWallpaperAsync): downloads the
    /// package and, once done, DownloadAndExtract sets it as the lock screen (.DownloadAndExtract).
    /// </summary>
    private async Task<ApplyResult> SetLockScreenWallpaperAsync(WallpaperInfo info)
    {
        mbSetLockscreenWhenDownloaded = true;
        await DownloadCurrentWallpaper(info);
        return ApplyResult.MakeSuccess();
    }

    /// <summary>
    /// Carousel apply (the legacy BackendApiHandler.ApplyCarouselAsync): AddToCarouselAsync.
    /// </summary>
    private async Task<ApplyResult> AddToCarouselResultAsync()
    {
        await AddToCarouselAsync();
        return ApplyResult.MakeSuccess();
    }

    /// <summary>
    /// Shows the wallpaper's properties the way an apply does (OnSetWallpaper, .Property): a wallpaper in
    /// use opens its property window (W_PropertyConfig, counted as done), otherwise it is applied.
    /// </summary>
    private async Task<(ErrorCode, string)> ShowProperty()
    {
        var info = (await App.GetService<PrideNo.Net.EngineClient>().GetWallpaper(Id)).Data;
        var res = await OnSetWallpaper(info);
        return (res.Success || res.ErrorType == ErrorCode.W_PropertyConfig ? ErrorCode.SUCCESS : res.ErrorType, res.ErrMsg);
    }
}

/// <summary>
/// Where a wallpaper's downloaded package is kept: the file DownloadManagerViewModel moved into
/// the package folder, or, before it is there, that folder's id-and-MD5 name.
/// </summary>
internal static class WallpaperInfoStorageExtensions
{
    public static string GetStoragePath(this WallpaperInfo info)
    {
        if (App.GetService<DownloadManagerViewModel>().CheckWallpaperDownload(info.Id, info.FileMD5, out var path))
        {
            return path;
        }
        var folder = WallpaperDirHelper.GetPackageFolder(info.Id, info.FileMD5);
        return Path.Combine(folder, Path.GetFileName(folder));
    }
}
