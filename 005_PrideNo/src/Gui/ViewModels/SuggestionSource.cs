/*
 * Fetches one page of recommendations for a given wallpaper and wraps each record in a
 * WallpaperItemViewModel for incremental loading. The wallpaper id is taken from the caller's
 * parameter dictionary, and the remaining entries go to EngineClient as extra request parameters.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common.Extensions;
using PrideNo.Helpers;
using PrideNo.Models;
using PrideNo.Net;

namespace PrideNo.Gui.ViewModels;

public class SuggestionSource : IIncrementalSource<WallpaperItemViewModel>
{
	public async Task<IncrementalResult<WallpaperItemViewModel>> GetPagedItemsAsync(int pageIndex, int pageSize, object paramter, CancellationToken cancellationToken = default(CancellationToken))
	{
		Dictionary<string, object> parameters = paramter as Dictionary<string, object>;
		// Throws if paramter is not a Dictionary<string, object> or lacks this key.
		string wallpaperId = parameters[caa.cup.Wo()] as string;
		// Removed so the id is not also forwarded among the extra parameters.
		parameters.Remove(caa.cup.Wo());
		Serilog.Log.Information(caa.cup.agJ() + wallpaperId + caa.cup.agj() + pageIndex);
		global::Common.Net.ApiResponse<WallpaperRecommendationsResp> apiResp = await App.GetService<EngineClient>().GetWallpaperRecommendations(wallpaperId, pageIndex, pageSize, parameters);
		Serilog.Log.Information(caa.cup.agK() + wallpaperId + caa.cup.agj() + pageIndex + caa.cup.agk() + apiResp.IsSuccess + caa.cup.WS() + apiResp.ErrCode + caa.cup.Ws() + apiResp.ErrMsg + caa.cup.agL() + apiResp.Data?.Records.CountOrZero() + caa.cup.agl() + apiResp.Data?.Total);
		// The total falls back to 0 when the response carries no data.
		return apiResp.ToIncrementalResult(delegate(WallpaperRecommendationsResp resp)
		{
			List<WallpaperItemViewModel> items = new List<WallpaperItemViewModel>();
			// Null or empty Records give an empty page.
			if (!resp.Records.IsNullOrEmpty())
			{
				foreach (var (info, _) in resp.Records.WithIndex())
				{
					WallpaperItemViewModel item = new WallpaperItemViewModel(info);
					items.Add(item);
				}
			}
			return (IEnumerable<WallpaperItemViewModel>)items;
		}, apiResp.Data?.Total ?? 0);
	}
}
