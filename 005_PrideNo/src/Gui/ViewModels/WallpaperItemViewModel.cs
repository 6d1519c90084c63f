/*
 * Wraps one wallpaper record in an observable list-item view model. The constructor copies the
 * record's fields into bindable properties, trims long text, substitutes a placeholder when there
 * is no static cover, and fetches the detail view model for the same id from the manage service.
 * If the record is flagged for an auto-created cover that does not exist yet, the item registers
 * on the event bus and waits for a StaticCoverData push with its id, which sets the cover and
 * unregisters it. IsPropertiesConfigurable reads the stored record rather than the bound
 * properties.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Common.Extensions;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using PrideNo.Utils;
using PrideNo.Net;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// 列表单项视图模型
/// </summary>
[ObservableObject]
public partial class WallpaperItemViewModel
{

    [ObservableProperty]  WallpaperDetailViewModel _detailViewModel;

    public Models.WallpaperInfo WallpaperInfo;

    [ObservableProperty]  System.Collections.ObjectModel.ObservableCollection<string> _tags;

    [ObservableProperty]  string _name;

    [ObservableProperty]  string _intro;

    [ObservableProperty]  bool _highLine;

    [ObservableProperty]  ImageCover _cover;

    [ObservableProperty]  int _hotValue;

    [ObservableProperty]  string _hotValueDisplay;

    [ObservableProperty]  string _originalPrice;

    [ObservableProperty]  bool _itemStartup;

    [ObservableProperty]  string _previewClipPath;

    [ObservableProperty]  string _thumbnailPath;

    [ObservableProperty]  bool _isDownloading;

    [ObservableProperty] float _downloadingProgress;

    [ObservableProperty] string _downloadingProgressText = Constants.Common.Empty;

    [ObservableProperty]  bool _isSubscribed;

    [ObservableProperty]  bool _free;

    [ObservableProperty]  string _statusText;

    [ObservableProperty]  string _statusType;

    [ObservableProperty]  int _downloads;

    [ObservableProperty]  bool _isObtainable;      // 是否可以获取(下架壁纸/或者失效的壁纸)

    public WallpaperItemViewModel(Models.WallpaperInfo wallpaperInfo)
    {
        Name = wallpaperInfo.Name.SafeSubstring(100);
        // 缓存字符串内存 (对于Cover中的StaticCover和Cover属性可能重复, 减少字符串的内存占用)
        Cover = new ImageCover(
            StringPool.GetOrAdd(
                wallpaperInfo.StaticCover.NullOrEmptyDefault(
                    wallpaperInfo.StatusType == Constants.WallpaperStatus.Type.Flag
                    && wallpaperInfo.AutoCreateCover
                        ? Constants.Common.SizePHolder304x236
                        : Constants.Common.SizePHolder203x114
                )
            ),
            StringPool.GetOrAdd(wallpaperInfo.Cover)
        );
        Intro = wallpaperInfo.Intro.SafeSubstring(5000);
        HotValue = wallpaperInfo.HotValue;
        // Falls back to the raw number when the display text is null or empty, so a HotValue of
        // 1234 with no display text shows "1234".
        HotValueDisplay = wallpaperInfo.HotValueDisplay.IsNullOrEmpty()
            ? wallpaperInfo.HotValue.ToString()
            : wallpaperInfo.HotValueDisplay;
        // Concatenating with an empty string turns the float from SafeFloat into the bound string.
        OriginalPrice = "" + wallpaperInfo.OriginalPrice.SafeFloat(0F);
        Free = wallpaperInfo.Free;
        // A null tag array becomes an empty collection, so bindings never receive a null list.
        Tags = new System.Collections.ObjectModel.ObservableCollection<string>(wallpaperInfo.FgTags ?? Array.Empty<string>());
        Downloads = wallpaperInfo.Downloads;
        StatusText = wallpaperInfo.StatusCn;
        StatusType = wallpaperInfo.StatusType;
        IsObtainable = wallpaperInfo.Obtainable;

        DetailViewModel = App.GetService<Services.WallpaperManageService>().GetWallpaperDetailViewModel(wallpaperInfo.Id);
        // OnEvent dereferences WallpaperInfo, so it has to be assigned before the Register call
        // below can deliver any push.
        WallpaperInfo = wallpaperInfo;
        // A cover the server is still making comes later as a push (StaticCoverData).
        if (wallpaperInfo.StaticCover.IsNullOrEmpty() && wallpaperInfo.StatusType == Constants.WallpaperStatus.Type.Flag
            && wallpaperInfo.AutoCreateCover)
        {
            App.GetService<Services.EventBusService>().Register(this);
        }
    }

    public void OnEvent(Net.Push.StaticCoverData e)
    {
        // Pushes for other wallpapers are ignored and the registration stays in place. Only a
        // matching id updates the cover and unregisters, so each item takes its generated cover
        // once.
        if (e.WallpaperId != WallpaperInfo.Id) return;
        Cover.StaticCover = e.StaticCover;
        App.GetService<Services.EventBusService>().Unregister(this);
    }

    /// <summary>
    /// 返回壁纸是否可以配置壁纸特效
    /// </summary>
    /// <returns></returns>
    public bool IsPropertiesConfigurable()
    {
        // True only when the local status is Downloaded or Updateable and the wallpaper also has
        // special effects. A downloaded wallpaper without effects returns false.
        return (WallpaperInfo.Status == Constants.WallpaperInagess.Downloaded
                || WallpaperInfo.Status == Constants.WallpaperInagess.Updateable)
               && WallpaperInfo.HasSpecialEffects;
    }
}
