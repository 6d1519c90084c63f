using PrideNo.Helpers;
using Xunit;

namespace Client.Tests.PrideNo;

/// <summary>
/// The property panel's readiness lists, as the wallpaper process's UserPropertiesUiReady /
/// UserPropertiesDataReady calls fill them (no scene engine runs here).
/// </summary>
public class WallpaperPropertyHelperTests
{
    [Fact]
    public async Task AWindowIsUiReadyUntilItsDataIsReloadedOrItDisconnects()
    {
        var window = "window-" + Guid.NewGuid().ToString("N");
        Assert.False(await WallpaperPropertyHelper.IsUIReady(window));

        WallpaperPropertyHelper.SetUIReady(window);
        Assert.True(await WallpaperPropertyHelper.IsUIReady(window));

        // Data readiness and UI readiness exclude each other.
        WallpaperPropertyHelper.SetDataReady(window);
        Assert.False(await WallpaperPropertyHelper.IsUIReady(window));

        WallpaperPropertyHelper.SetUIReady(window);
        WallpaperPropertyHelper.Disconnect(window);
        Assert.False(await WallpaperPropertyHelper.IsUIReady(window));
    }

    [Fact]
    public async Task AWindowSignalledUiReadyTwice_IsNoLongerUiReadyOnceItsDataIsReloaded()
    {
        var window = "window-" + Guid.NewGuid().ToString("N");
        WallpaperPropertyHelper.SetUIReady(window);
        WallpaperPropertyHelper.SetUIReady(window);

        WallpaperPropertyHelper.SetDataReady(window);

        Assert.False(await WallpaperPropertyHelper.IsUIReady(window));
    }
}
