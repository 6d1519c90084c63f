/*
 * Builds the key/value property set describing a wallpaper event. It holds navigation context from
 * a page stack (entrance, back page and forward page) and, when a WallpaperInfo is given, the
 * wallpaper's attributes. It also adds the stored filter values while the main window shows
 * IndexPage. UpdateFilterSensorData sets the shared filter dictionary that both builders read, so
 * it must run before a build for filters to appear. The synchronous and asynchronous builders
 * write the same keys and differ only in how they dump the page stack when the caller passes none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Common;
using Common.Extensions;
using Common.Helpers;
using Common.UI.Models;
using PrideNo.Gui.Views;
using PrideNo.Gui.Views.Pages;
using PrideNo.Models;
using PrideNo.Services;

namespace PrideNo.Helpers;

public static class SensorsReportHelper
{
    /// <summary>
    /// Shared by every build. It is null until UpdateFilterSensorData runs, which the IsNullOrEmpty
    /// check before merging tolerates.
    /// </summary>
    private static Dictionary<string, object> FilterSensorData;

    /// <summary>
    /// A flag that reads as false maps to SearchSortNew; any other reading maps to SearchSortOld.
    /// </summary>
    private static string GetSearchSort()
    {
        return RegistryHelper.GetConfigRegistryValue(ConfigKeys.SearchSortKey).SafeBool() == false
            ? ConfigKeys.SearchSortNew
            : ConfigKeys.SearchSortOld;
    }

    public static void UpdateFilterSensorData(Dictionary<string, object> data)
    {
        // Stores the caller's dictionary reference, not a copy, so later edits by the caller show
        // up in subsequent builds. Passing null or an empty dictionary turns filter merging off.
        FilterSensorData = data;
    }

    public static Dictionary<string, object> CreateWallpaperData(WallpaperInfo? info = null, PageStack pageStack = null,
        string entrance = null)
    {
        // The main window's page stack is dumped only when the caller supplied none.
        pageStack ??= App.GetService<MainWindow>().DumpPage();
        // A null or empty entrance falls back to the stack's current page, e.g. entrance "" with
        // CurrentPage "Home" yields "Home". The back and forward keys take the last entry of each
        // list, or null when that list is empty.
        entrance = entrance.IsNullOrEmpty() ? pageStack.CurrentPage : entrance;
        // 设置基本数据
        Dictionary<string, object> result = new()
        {
            [ConstantKeys.Entrance] = entrance,
            [ConstantKeys.BackPage] = pageStack.BackPages.LastOrDefault(),
            [ConstantKeys.ForwardPage] = pageStack.ForwardPages.LastOrDefault()
        };
        // Without a wallpaper, the result holds only the three navigation keys plus any filter
        // entries.
        if (info != null)
        {
            // 设置壁纸数据
            result[ConstantKeys.ResourceName] = info.Name;
            result[ConstantKeys.ResourceID] = info.Id;
            result[ConstantKeys.ResourceBigType] = info.FgTags.Join(ConstantKeys.Separator);
            result[ConstantKeys.ResourceType] = info.Categories.Join(ConstantKeys.Separator);
            result[ConstantKeys.ResourcePrice] = info.OriginalPrice;
            result[ConstantKeys.Purchased] = info.Obtainable;
            // A null Authors list short-circuits to Unknown for both creator keys; otherwise IDs
            // and nicknames are joined in the same author order.
            result[ConstantKeys.QuotePlatformCreatorID] = info.Authors?.Select(c => c.UserId).Join(ConstantKeys.Separator) ??
                                                          ConstantKeys.Unknown;
            result[ConstantKeys.QuotePlatformCreator] = info.Authors?.Select(c => c.Nickname).Join(ConstantKeys.Separator) ??
                                                        ConstantKeys.Unknown;
            result[ConstantKeys.ResourceFormat] = info.Format.ToString();
            result[ConstantKeys.Manual] = info.Auto == false;
            result[ConstantKeys.FromUu] = info.FromUU;
            result[ConstantKeys.OptimizeLevel] = RegistryHelper.GetOptimizeLevel();
            result[ConstantKeys.ZeroCopy] = RegistryHelper.GetZeroCopy();
            _ = info.FileUrl;
            result[ConstantKeys.MultiResolution] = info.IsMultiResolution();
            var resolutionPreference = UserBehaviorProvider.ResolutionPreference(info.Id, info.GetWallpaperRecord());
            // True when there is no recommended resolution or it equals the user's preference;
            // e.g. recommended "4K" with preference "1080P" gives false.
            result[ConstantKeys.IsRecommendFirst] = info.recommended_resolution.IsNullOrEmpty() || info.recommended_resolution == resolutionPreference;
            result[ConstantKeys.ResolutionPreference] = resolutionPreference;
            result[ConstantKeys.SearchSort] = GetSearchSort();
        }

        // 设置过滤器信息
        if (!FilterSensorData.IsNullOrEmpty() &&
            App.GetService<MainWindow>().CurrentPageType == typeof(IndexPage))
            result.AddRange(FilterSensorData);
        // Each call returns a new dictionary. Filter entries are merged only while IndexPage is
        // current, so the same wallpaper reports filters on one page and not on another.
        return result;
    }

    /// <summary>
    /// Mirrors CreateWallpaperData key for key, so a key added to one builder has to be added to
    /// the other to keep reports consistent.
    /// </summary>
    public static async Task<Dictionary<string, object>> CreateWallpaperDataAsync(WallpaperInfo? info = null,
        PageStack pageStack = null, string entrance = null)
    {
        // Awaits the page dump instead of calling the blocking version; this is the only
        // behavioral difference from the synchronous builder.
        pageStack ??= await App.GetService<MainWindow>().DumpPageAsync();
        entrance = entrance.IsNullOrEmpty() ? pageStack.CurrentPage : entrance;
        // 设置基本数据
        Dictionary<string, object> result = new()
        {
            [ConstantKeys.Entrance] = entrance,
            [ConstantKeys.BackPage] = pageStack.BackPages.LastOrDefault(),
            [ConstantKeys.ForwardPage] = pageStack.ForwardPages.LastOrDefault()
        };
        if (info != null)
        {
            // 设置壁纸数据
            result[ConstantKeys.ResourceName] = info.Name;
            result[ConstantKeys.ResourceID] = info.Id;
            result[ConstantKeys.ResourceBigType] = info.FgTags.Join(ConstantKeys.Separator);
            result[ConstantKeys.ResourceType] = info.Categories.Join(ConstantKeys.Separator);
            result[ConstantKeys.ResourcePrice] = info.OriginalPrice;
            result[ConstantKeys.Purchased] = info.Obtainable;
            result[ConstantKeys.QuotePlatformCreatorID] = info.Authors?.Select(c => c.UserId).Join(ConstantKeys.Separator) ??
                                                          ConstantKeys.Unknown;
            result[ConstantKeys.QuotePlatformCreator] = info.Authors?.Select(c => c.Nickname).Join(ConstantKeys.Separator) ??
                                                        ConstantKeys.Unknown;
            result[ConstantKeys.ResourceFormat] = info.Format.ToString();
            result[ConstantKeys.Manual] = info.Auto == false;
            result[ConstantKeys.FromUu] = info.FromUU;
            result[ConstantKeys.OptimizeLevel] = RegistryHelper.GetOptimizeLevel();
            result[ConstantKeys.ZeroCopy] = RegistryHelper.GetZeroCopy();
            _ = info.FileUrl;
            result[ConstantKeys.MultiResolution] = info.IsMultiResolution();
            var resolutionPreference = UserBehaviorProvider.ResolutionPreference(info.Id, info.GetWallpaperRecord());
            result[ConstantKeys.IsRecommendFirst] = info.recommended_resolution.IsNullOrEmpty() || info.recommended_resolution == resolutionPreference;
            result[ConstantKeys.ResolutionPreference] = resolutionPreference;
            result[ConstantKeys.SearchSort] = GetSearchSort();
        }

        // 设置过滤器信息
        if (!FilterSensorData.IsNullOrEmpty() &&
            App.GetService<MainWindow>().CurrentPageType == typeof(IndexPage))
            result.AddRange(FilterSensorData);
        return result;
    }
}
