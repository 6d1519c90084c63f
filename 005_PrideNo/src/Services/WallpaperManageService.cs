using System.Collections.Concurrent;
using PrideNo.Gui.ViewModels;

namespace PrideNo.Services;

/// <summary>
/// Keeps one detail view model per wallpaper id, so the card, the detail page, the tips item and the
/// set-by-id flow share its state (download, in use); CleanAll drops them all (on logout).
/// </summary>
public class WallpaperManageService
{
    private readonly ConcurrentDictionary<string, WallpaperDetailViewModel> _detailViewModels = new();

    public WallpaperDetailViewModel GetWallpaperDetailViewModel(string id)
    {
        return _detailViewModels.GetOrAdd(id, key => new WallpaperDetailViewModel(key));
    }

    public void CleanAll()
    {
        _detailViewModels.Clear();
    }
}
