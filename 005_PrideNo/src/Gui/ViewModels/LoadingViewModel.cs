/*
 * Keeps a set of observable flags that tell a list page which view to show (full-page loading,
 * empty, error, banner error, load-more progress or error, success, filters) and logs them on each
 * change. Callers move between states through the four Set methods, passing whether the list
 * currently has data. The load, success and error methods each rewrite several flags together,
 * while the banner method changes only the banner flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Common.Extensions;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;


namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class LoadingViewModel
{
    /// <summary>
    /// Prefix for each log line; LogState skips logging when it is empty.
    /// </summary>
    public string Tag = "none";

    [ObservableProperty] protected bool _showLoadingPage;
    [ObservableProperty] protected bool _showEmptyPage;
    [ObservableProperty] protected bool _showErrorPage;
    [ObservableProperty] protected bool _showBannerErrorPage;
    [ObservableProperty] protected bool _showLoadSuccess;
    [ObservableProperty] protected bool _showFirstLoadSuccess;
    [ObservableProperty] protected bool _isLoadingMore;
    [ObservableProperty] protected bool _showLoadFinished;
    [ObservableProperty] protected bool _showLoadMoreError;
    [ObservableProperty] protected bool _loadingFinished;
    [ObservableProperty] protected bool _refreshFinish;
    [ObservableProperty] protected double _loadingWidth;
    [ObservableProperty] protected double _loadingHeight;
    [ObservableProperty] protected bool _showFilters;

    private void LogState(string c)
    {
        if (Tag.IsNullOrEmpty()) return;
        Serilog.Log.Information(
            $"[{Tag}] [{c}]  Loading: {ShowLoadingPage} Empty: {ShowEmptyPage} Error: {ShowErrorPage} BannerError: {ShowBannerErrorPage} Success: {ShowLoadSuccess} IsLoadingMore: {IsLoadingMore} LoadingFinished: {ShowLoadFinished} LoadMoreError: {ShowLoadMoreError} ShowFilters:{ShowFilters}");
    }

    public void SetLoadState(bool isDataEmpty)
    {
        // With no data yet the full-page spinner shows, otherwise the load-more indicator, so
        // exactly one of the two is true.
        ShowLoadingPage = isDataEmpty;
        ShowEmptyPage = false;
        ShowErrorPage = false;
        IsLoadingMore = !isDataEmpty;
        ShowLoadFinished = false;
        ShowLoadMoreError = false;
        ShowLoadSuccess = false;
        LogState(nameof(SetLoadState));
    }

    public void SetSuccessState(bool isDataEmpty, bool isBannerEmpty = false)
    {
        ShowLoadingPage = false;
        ShowEmptyPage = isDataEmpty;
        ShowErrorPage = false;
        // Banner error appears only over existing data: isDataEmpty=false, isBannerEmpty=true
        // gives true; an empty list gives false.
        ShowBannerErrorPage = !isDataEmpty && isBannerEmpty;
        IsLoadingMore = false;
        ShowLoadFinished = false;
        ShowLoadMoreError = false;
        ShowLoadSuccess = true;
        // Only SetErrorState clears this flag again; SetLoadState leaves it unchanged.
        ShowFirstLoadSuccess = true;
        ShowFilters = true;
        LogState(nameof(SetSuccessState));
    }

    public void SetErrorState(bool isDataEmpty, bool isBannerEmpty = false)
    {
        ShowLoadingPage = false;
        ShowEmptyPage = false;
        // An empty list gets the full-page error, while a list with data keeps its items and shows
        // a load-more error.
        ShowErrorPage = isDataEmpty;
        ShowBannerErrorPage = !isDataEmpty && isBannerEmpty;
        IsLoadingMore = false;
        ShowLoadFinished = false;
        ShowLoadMoreError = !isDataEmpty;
        ShowLoadSuccess = false;
        ShowFirstLoadSuccess = false;
        ShowFilters = !isDataEmpty;
        LogState(nameof(SetErrorState));
    }

    public void SetBannerState(bool isDataEmpty, bool isBannerEmpty = false)
    {
        // Other flags keep their previous values.
        ShowBannerErrorPage = !isDataEmpty && isBannerEmpty;
        LogState(nameof(SetBannerState));
    }
}
