using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Helpers;
using Serilog;

namespace PrideNo.Services;

/// <summary>
/// The carousel side of an apply. RemoveCarouselResources drops the carousel registry entries of
/// a wallpaper and of the carousel ids it added.
/// </summary>
public class CarouselWallpaperApply
{
    public Task RemoveCarouselResources(string id, List<string> carouselIds)
    {
        Log.Information("RemoveCarouselResources " + id);
        RegistryHelper.RemoveCarouselRegistry(id);
        if (carouselIds != null)
        {
            foreach (var carouselId in carouselIds)
            {
                RegistryHelper.RemoveCarouselRegistry(carouselId);
            }
        }

        return Task.CompletedTask;
    }
}
