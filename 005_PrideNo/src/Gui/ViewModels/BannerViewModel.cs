/*
 * Wraps one carousel banner item for binding, copying its title, image and today-recommend flag
 * and stamping the current date as three separately formatted strings. The click command compares
 * the item's action type with string-table constants to choose a path: show a web-content dialog,
 * navigate to the item's link, or open a wallpaper detail page. It then reports a tracking event
 * with the item's fields plus the index and position given at construction.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Common.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Gui.Views;
using PrideNo.Models;
using PrideNo.Services;
using PrideNo.Utils;
using Microsoft.UI.Xaml.Controls;
using Resources;
using Serilog;

namespace PrideNo.Gui.ViewModels;
using StringTable = Resources.StringTable;

[ObservableObject]
public partial class BannerViewModel
{
    /// <summary>
    /// 初始化轮播图视图模型
    /// </summary>
    /// <param name="item">轮播图数据项</param>
    public BannerViewModel(BannerItem item, int index, string position)
    {
        Title = item.Title;
        Image = item.Image;
        Item = item;
        // The date is read once here, so Day, Month and Year stay fixed for the life of this view
        // model even if the day changes.
        DateTime date = DateTime.Now;
        Day = date.ToString(StringTable.CachedString2326(), CultureInfo.GetCultureInfo(StringTable.CachedString2327()));
        // All three parts use the same culture from the string table; only the month is
        // upper-cased afterwards.
        Month = date.ToString(StringTable.CachedString2328(), CultureInfo.GetCultureInfo(StringTable.CachedString2327())).ToUpper();
        Year = date.ToString(StringTable.CachedString2329(), CultureInfo.GetCultureInfo(StringTable.CachedString2327()));
        ShowToday = item.TodayRecommend;
        Index = index;
        Position = position;
    }
    
    /// <summary>
    /// 处理轮播图点击命令
    /// 根据不同类型执行相应操作：
    /// 1. 显示弹窗
    /// 2. 跳转到指定链接
    /// 3. 打开壁纸详情
    /// </summary>
    [RelayCommand]
    private async Task BannerClicked()
    {
        // Action types are matched by exact string equality; an unknown type opens nothing but
        // still reaches the tracking call below.
        if (Item.BannerActionType == StringTable.GetString3427())
        {
            try
            {
                await App.GetService<MainWindow>().ShowWebContentMessageDialogAsync(Item.Title, Item.PopupContent, minWidth: 540, minHeight: 630);
            }
            catch (Exception e)
            {
                // Dialog failures are logged and swallowed, so the tracking call still runs.
                Log.Error(e, StringTable.BannerDialogErrorMessage());
            }
        }
        else if (Item.BannerActionType == StringTable.GetString3425())
        {
            App.GetService<MainRouterService>().NavigateTo(Item.Link);
        }
        else if (Item.BannerActionType == StringTable.CachedString1672())
        {
            App.GetService<MainRouterService>().GotoWallpaperDetailPage(Item.WallpaperId);
        }
        
        #region 埋点
        // Tracking runs after every click, whichever branch matched. The index is sent one-based:
        // a banner at index 0 reports 1.
        App.GetService<SensorsReporter>().Track(StringTable.GetString3428(), new Dictionary<string, object>
        {
            { StringTable.CachedString2105(), Item.Id },
            { StringTable.CachedString2106(), Item.BannerActionType },
            { StringTable.CachedString1615(), Item.WallpaperId },
            { StringTable.StringAt1777(), Item.WallpaperName },
            { StringTable.CachedString2107(), Item.Link },
            { StringTable.DelayKey(), Item.Delay },
            { StringTable.StringAt2044(), Index + 1 },
            { StringTable.CachedString2108(), Position },
        });
        #endregion
    }
    
    /// <summary>
    /// 轮播图标题
    /// </summary>
    [ObservableProperty]
    private string? title;

    /// <summary>
    /// 轮播图图片URL
    /// </summary>
    [ObservableProperty]
    private string? image;
    
    /// <summary>
    /// 轮播图数据项
    /// </summary>
    [ObservableProperty]
    private BannerItem item;
    
    /// <summary>
    /// 轮播图索引
    /// </summary>
    [ObservableProperty]
    private int index;

    /// <summary>
    /// 当前日期的日
    /// </summary>
    [ObservableProperty]
    private string? day;

    /// <summary>
    /// 当前日期的月
    /// </summary>
    [ObservableProperty]
    private string? month;
    
    /// <summary>
    /// 当前日期的年
    /// </summary>
    [ObservableProperty]
    private string? year;
    
    /// <summary>
    /// Set from the item's TodayRecommend flag at construction.
    /// </summary>
    [ObservableProperty]
    private bool showToday;
    
    /// <summary>
    /// Caller-supplied label that is only sent along with the click tracking event.
    /// </summary>
    [ObservableProperty]
    private string? position;
}
