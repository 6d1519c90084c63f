using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Helpers;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// The "my wallpapers" tab of the mine page: obtained wallpapers (SubMineWallpaperSource).
/// </summary>
public partial class SubMineWallpaperViewModel : ObservableObject
{
    [ObservableProperty]
    private IncrementalLoadingCollection<SubMineWallpaperSource, WallpaperItemViewModel> _loadingCollection = new(24);
}
