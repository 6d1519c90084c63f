/*
 * Loads pages of the user's own wallpapers for incremental display and marks the ones that are
 * currently applied. Each page request first asks the wallpaper service, over a named-pipe RPC
 * client, for the applied wallpapers, waiting at most two seconds. It then fetches the page from
 * the engine client and turns its records into view models. The applied set is a field that both
 * methods share; it is cleared when page zero is requested and added to on later pages.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Rpc;
using Common.Rpc.Interfaces;
using Common.Rpc.Models;
using Common.Utils;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PrideNo.Models;
using PrideNo.Net;
using PrideNo.Helpers;
using static PrideNo.Gui.ViewModels.LangNames;

namespace PrideNo.Gui.ViewModels
{
    public partial class SubMineWallpaperSource : Helpers.IIncrementalSource<WallpaperItemViewModel>
    {
        public async Task<Helpers.IncrementalResult<WallpaperItemViewModel>> GetPagedItemsAsync(int pageIndex, int pageSize,object paramter, CancellationToken cancellationToken = default)
        {
            // Page zero starts a new listing, so applied entries left from an earlier listing are
            // dropped here.
            if (pageIndex == 0)
                _applyedWallpaper.Clear();
            try
            {
                var client = await App.GetService<RpcClientPool>().ConnectToAsync<IWallpaperRpcService>(Common.Rpc.Constants.WallpaperServiceNamePipeName);
                if (client != null)
                {
                    var task = client.GetUsedWallpapers().WithTimeoutAsync(TimeSpan.FromSeconds(2));
                    var applyedInformation = await task;
                    if (!applyedInformation.IsNullOrEmpty())
                    {
                        _applyedWallpaper.AddRange(applyedInformation);
                        Log.Debug(Log_JsonStringify_ApplyedInformation_Result, _applyedWallpaper.JsonStringify());
                    }
                }
            }
            catch (Exception e)
            {
                // A failed or timed-out RPC call is only logged, and the page is still fetched
                // with whatever applied entries the set already holds.
                Log.Error(e, Log_ApplyedInformation_Error);
            }

            var apiRes = await App.GetService<EngineClient>().GetMyWallpapers(pageIndex, pageSize);
            // The total is taken from the response data, or 0 when Data is null.
            var typeRes = apiRes.ToIncrementalResult<ProductionsResp, WallpaperItemViewModel>(ToViewModels,
                apiRes.Data?.Total ?? 0);
            return typeRes;
        }

        private HashSet<ApplyedInformation> _applyedWallpaper = new HashSet<ApplyedInformation>();

        private IEnumerable<WallpaperItemViewModel> ToViewModels(ProductionsResp resp)
        {
            var list = new List<WallpaperItemViewModel>();
            if (!resp.Records.IsNullOrEmpty())
            {
                foreach (var (record, i) in resp.Records.WithIndex())
                {
                    var viedModel = new WallpaperItemViewModel(record);
                    // If no applied wallpapers are known, IsInUse keeps the value the view model's
                    // constructor gave it.
                    if (!_applyedWallpaper.IsNullOrEmpty())
                    {
                        viedModel.DetailViewModel.IsInUse = false;
                        // The carousel registry value is read again for each record.
                        var inCarouselRegistryValue = RegistryHelper.GetCarouselRegistryValue(RegKeysVar.IsInCarousel).SafeInt();
                        foreach (var applyed in _applyedWallpaper)
                        {
                            if (applyed.ApplyedId == record.Id)
                            {
                                // A matching record counts as in use only when the carousel value
                                // is 0, and only the first matching entry is applied.
                                viedModel.DetailViewModel.IsInUse = inCarouselRegistryValue==0;
                                viedModel.DetailViewModel.UpdateApplyedWallpaper(applyed);
                                break;
                            }
                        }
                    }
                    list.Add(viedModel);
                }
            }

            return list;
        }
    }
}
