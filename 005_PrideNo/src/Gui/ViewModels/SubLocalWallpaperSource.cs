using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Helpers;
using Common.Rpc;
using Common.Rpc.Models;
using Common.Utils;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Services;
using Serilog;

namespace PrideNo.Gui.ViewModels {
    /// <summary>
    /// Page source for the user's local wallpapers; all items arrive on page 0 and later pages are
    /// always empty.
    /// </summary>
    public class SubLocalWallpaperSource : IIncrementalSource<LocalWallpaperItemViewModel> {
        HashSet<ApplyedInformation> _bingWallpaper = [];

        public async Task<IncrementalResult<LocalWallpaperItemViewModel>> GetPagedItemsAsync(
            int pageIndex, int pageSize, object paramter, CancellationToken cancellationToken = default) {
            // Refresh the applied set only on the first page so a reload doesn't match against
            // stale entries.
            if (pageIndex == 0) {
                _bingWallpaper.Clear();

                try {
                    var rpcService = await App.GetService<RpcClientPool>()
                        .ConnectToAsync<Common.Rpc.Interfaces.IWallpaperRpcService>(Common.Rpc.Constants.WallpaperServiceNamePipeName);
                    if (rpcService != null) {
                        // A slow service is cut off after two seconds; the list then loads with no
                        // applied marks.
                        var list = await rpcService.GetUsedWallpapers()
                            .WithTimeoutAsync(TimeSpan.FromSeconds(2), null);

                        if (!list.IsNullOrEmpty()) _bingWallpaper.AddRange(list);
                    }
                }
                catch (Exception ex) {
                    Log.Error(ex, nameof(Excepts.GetPicturesFailed));
                }
            }

            var viewModels = new List<LocalWallpaperItemViewModel>();
            if (pageIndex == 0) {
                var localWallpapers = await App.GetService<DatabaseService>()
                    .QueryAllLocalWallpapers(LoginHelper.getUserId());

                if (!localWallpapers.IsNullOrEmpty()) {
                    foreach (var wallpaper in localWallpapers) {
                        var localViewModel = new LocalWallpaperItemViewModel(wallpaper);
                        if (!_bingWallpaper.IsNullOrEmpty()) {
                            // Carousel value 0 means a single applied wallpaper, so only then is a
                            // match also marked in use.
                            var currentMode = (RegistryHelper.GetCarouselRegistryValue()).SafeInt();
                            foreach (var app in _bingWallpaper) {
                                // A match on either the local id or the DDBZId counts, and only
                                // the first matching entry is applied.
                                if (app.ApplyedId == wallpaper.Id || app.ApplyedId == wallpaper.DDBZId) {
                                    localViewModel.IsInUse = currentMode == 0;
                                    localViewModel.UpdateApplyedWallpaper(app);
                                    break;
                                }
                            }
                        }

                        viewModels.Add(localViewModel);
                    }
                }
            }

            return new IncrementalResult<LocalWallpaperItemViewModel> {
                IsSuccess = true,
                Data = viewModels
            };
        }
    }
}
