/*
 * Supplies pages of the user's own productions to an incremental list and marks the ones currently
 * applied as wallpaper. On page zero it reloads the set of applied wallpapers over RPC. For every
 * page it fetches records from the engine client using the filter parameters and wraps each record
 * in an item view model. Page zero also gets a leading title entry.
 */
using Common.Extensions;
using Common.Utils;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;
using Serilog;

namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Filter values passed in as the paging parameter and forwarded unchanged to the productions
/// request.
/// </summary>
public class ProductionFilterParams
{
    public string StatusType;
    public string Formats;
    public string Order;
}

public class ChangeStatusParams(string id, string status)
{
    public string Id = id;
    public string StatusType = status;
}

public class SubProductionSource : IIncrementalSource<object>
{
    public async Task<IncrementalResult<object>> GetPagedItemsAsync(int pageIndex, int pageSize,
        object paramter, CancellationToken cancellationToken = default)
    {
        // Only page zero refreshes the applied set, so later pages are matched against what page
        // zero loaded.
        if (pageIndex == 0)
        {
            usedWallpapers.Clear();
            try
            {
                var rpcClientPool = App.GetService<Common.Rpc.RpcClientPool>();
                var rpcService = await rpcClientPool.ConnectToAsync<Common.Rpc.Interfaces.IWallpaperRpcService>(Common.Rpc.Constants.WallpaperServiceNamePipeName);
                if (rpcService != null)
                {
                    // Any exception here, including a slow reply, is logged and leaves the set
                    // empty for this load.
                    var wallpapers = await rpcService.GetUsedWallpapers().WithTimeoutAsync(TimeSpan.FromSeconds(2));
                    if (!wallpapers.IsNullOrEmpty())
                    {
                        usedWallpapers.AddRange(wallpapers);
                    }
                }
            }
            catch(Exception er)
            {
                Log.Error(er, ConstStr.GET_USED_WALLPAPERS);
            }
        }

        // The parameter must be a ProductionFilterParams.
        var param = paramter as ProductionFilterParams;

        var result = await App.GetService<EngineClient>()
            .GetMineProductions(pageIndex, pageSize, param.StatusType, param.Formats, param.Order);
        var temp = new List<object>();
        if (pageIndex == 0)
        {
            // Added before any record, so on page zero the title always comes first in the
            // returned list.
            temp.Add(ConstStr.MINES_WALLPAPER_TITLE);
        }

        return result.ToIncrementalResult(ResultHanding, result.Data?.Total ?? 0);

        IEnumerable<object> ResultHanding(ProductionsResp c)
        {
            if (c != null && !c.Records.IsNullOrEmpty())
            {
                foreach (var (info, index) in c.Records.WithIndex())
                {
                    var vm = new WallpaperItemViewModel(info);
                    if (!usedWallpapers.IsNullOrEmpty())
                    {
                        var wallpaperStyle = Common.Extensions.LangExtensions.SafeInt(
                            Common.Helpers.RegistryHelper.GetCarouselRegistryValue(ConstStr.WALLPAPER_STYLE),
                            (int)Common.Enums.WallpaperStyle.Fill);
                        foreach (var info1 in usedWallpapers)
                        {
                            if (info1.ApplyedId == info.Id)
                            {
                                // IsInUse is true only under the Fill style; a matching record
                                // under another style still receives the applied information but
                                // stays not in use.
                                vm.DetailViewModel.IsInUse = wallpaperStyle == (int)Common.Enums.WallpaperStyle.Fill;
                                vm.DetailViewModel.UpdateApplyedWallpaper(info1);
                                break;
                            }
                        }
                    }

                    temp.Add(vm);
                }
            }

            return temp;
        }
    }

    /// <summary>
    /// Kept for the life of the source, so it carries over between page requests.
    /// </summary>
    private HashSet<Common.Rpc.Models.ApplyedInformation> usedWallpapers = new();
}
