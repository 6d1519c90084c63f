using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Helpers;
using PrideNo.Models;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// The "local" tab of the mine page: the user's imported wallpapers (SubLocalWallpaperSource).
/// LocalImportHelper inserts a new import at the top and fills in its cover when it is made.
/// </summary>
public partial class SubLocalWallpaperViewModel : ObservableObject
{
    [ObservableProperty]
    private IncrementalLoadingCollection<SubLocalWallpaperSource, LocalWallpaperItemViewModel> _loadingCollection = new();

    [RelayCommand]
    private async Task InsertWallpaper(LocalWallpaperInfo wallpaper)
    {
        LoadingCollection.Insert(0, new LocalWallpaperItemViewModel(wallpaper));
    }

    public void UpdateItemCover(string id, string coverPath)
    {
        var item = LoadingCollection.FirstOrDefault(o => o.WallpaperInfo?.Id == id);
        if (item != null)
        {
            item.Cover = coverPath;
        }
    }
}
