/*
 * Shows one user's wallpapers as an incrementally loaded list of 24 items per page, for a guest
 * viewer. The collection asks GuestProductionSource for each page and passes it the current UserId
 * as the parameter. The source fetches that page through EngineClient and wraps each record in a
 * WallpaperItemViewModel. Start and end hooks drive LoadingViewModel and raise the two page
 * events. Clicking a wallpaper reports analytics for the matching items, then opens the detail
 * page.
 */
using Common.Extensions;
using Common.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PrideNo.Events;
using PrideNo.Helpers;
using PrideNo.Net;
using PrideNo.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// 游客作品列表
/// </summary>
[ObservableObject]
public partial class GuestProductionViewModel
{
    /// <summary>
    /// 列表加载状态
    /// </summary>
    [ObservableProperty] private LoadingViewModel _loadingViewModel = new LoadingViewModel();

    /// <summary>
    /// 资源列表
    /// </summary>
    [ObservableProperty] private IncrementalLoadingCollection<GuestProductionSource, WallpaperItemViewModel> _loadingCollection;

    /// <summary>
    /// 显示Go TOP
    /// </summary>
    [ObservableProperty] private bool _showScrollToTopBtn;


    /// <summary>
    /// The parameter lambda reads this field on every page request, so a new value applies to later
    /// pages.
    /// </summary>
    public string UserId;
    public event EventHandler<PageLoadArgs> LoadStartCallback;
    public event EventHandler<PageLoadArgs> LoadEndCallback;

    public GuestProductionViewModel(string userId)
    {
        this.UserId = userId;
        LoadingCollection =
            new IncrementalLoadingCollection<GuestProductionSource, WallpaperItemViewModel>(itemsPerPage: 24,
                () => UserId,
                async (index) =>
                {
                    // Passes whether this is the first page (index 0), so the first load can show
                    // a different state from appending more pages.
                    LoadingViewModel.SetLoadState(index == 0);
                    LoadStartCallback?.Invoke(this, new PageLoadArgs(index));
                },
                async (index, success) =>
                {
                    LoadEndCallback?.Invoke(this, new PageLoadArgs(index));
                    // Checked after the page is merged, so it tells whether anything at all is
                    // shown, not just this page.
                    var isEmpty = LoadingCollection.IsNullOrEmpty();
                    if (success)
                    {
                        LoadingViewModel.SetSuccessState(isEmpty);
                    }
                    else
                    {
                        LoadingViewModel.SetErrorState(isEmpty);
                    }
                },
                onError: (index, s) => { ToastsHelper.ShowMainError(s); });
    }

    /// <summary>
    /// 重新加载，第一次失败后的动作
    /// </summary>
    [RelayCommand]
    private async Task AutoRetryLoad()
    {
        // An empty list means the first page failed, so loading restarts from scratch; otherwise
        // only the failed next page is requested again.
        if (LoadingCollection.IsNullOrEmpty())
        {
            await LoadingCollection.RefreshAsync();
        }
        else
        {
            await LoadingCollection.RetryLoadMoreAsync();
        }
    }

    /// <summary>
    /// 刷新
    /// </summary>
    [RelayCommand]
    private async Task Refresh()
    {
        await LoadingCollection.RefreshAsync();
    }


    public class GuestProductionSource : IIncrementalSource<WallpaperItemViewModel>
    {
        public async Task<IncrementalResult<WallpaperItemViewModel>> GetPagedItemsAsync(int pageIndex, int pageSize, object paramter,
            CancellationToken cancellationToken = default)
        {
            // Any parameter that is not a string becomes null here.
            var userId = paramter as string;
            var resp = await App.GetService<EngineClient>().GetUsersWallpers(userId, pageIndex, pageSize);
            //解析
            return resp.ToIncrementalResult(e =>
            {
                var items = new List<WallpaperItemViewModel>();
                if (!e.Records.IsNullOrEmpty())
                {
                    foreach (var (item, index) in e.Records.WithIndex())
                    {
                        var vm = new WallpaperItemViewModel(item);
                        items.Add(vm);
                    }
                }

                return items;
            }, resp.Data?.Total ?? 0);
        }
    }

    #region Methods

    /// <summary>
    /// 点击壁纸
    /// </summary>
    public void DetailClick(string id)
    {
        //查找当前列表是否有相同的ID
        foreach (var (wpvm, i) in LoadingCollection.WithIndex())
        {
            // Every item with this id is tracked, so duplicates send more than one event.
            if (wpvm.WallpaperInfo.Id == id)
            {
                var wallpaperInfo = wpvm.WallpaperInfo;
                var sensorsParams = SensorsReportHelper.CreateWallpaperData(wallpaperInfo);
                
                sensorsParams[ReportKeys.ContentTag] = wallpaperInfo.Categories.Join(); //标签列表，多个逗号分割
                sensorsParams[ReportKeys.ContentHotScore] = wallpaperInfo.HotValue; //热度值
                // The zero-based index of the item in the loaded list.
                sensorsParams[ReportKeys.ContentPosition] = i; //内容位置
                
                App.GetService<SensorsReporter>().Track(ReportEvents.ClickContentDetail, sensorsParams);
            }
        }

        // Navigation happens even if no loaded item matched the id.
        App.GetService<MainRouterService>().GotoWallpaperDetailPage(id);
    }

    #endregion
}
