/*
 * Checks that WallpaperFactory.CreateWallpaper picks the renderer class from the model's
 * WallpaperType, and that it throws its PluginNotFoundException for types with no renderer. Create
 * builds the smallest inputs: a model with only a type and a file path, one display, and stubbed
 * settings.
 */
using Common.Consts;
using Common.Display;
using Common.Interface;
using WallpaperRender.Factories;
using WallpaperRender.Interface;
using WallpaperRender.Models;
using WallpaperRender.Wallpapers;
using Xunit;

namespace Client.Tests.Render;

public class WallpaperFactoryTests
{
    private static IWallpaper Create(WallpaperType type)
    {
        // Only WallpaperArrangement is seeded, set to Per; the stubbed display service answers
        // every call with defaults.
        var settings = Stub<ISettingsModel>.Create(new Dictionary<string, object?> { ["WallpaperArrangement"] = WallpaperArrangement.Per });
        var userSettings = Stub<IUserSettingsService>.Create(new Dictionary<string, object?> { ["Settings"] = settings });
        var displays = Stub<IDisplayService>.Create();
        var model = new WallpaperModel { WallpaperInfo = new WallpaperInfoModel { Type = type }, FilePath = "/tmp/w" };
        return new WallpaperFactory().CreateWallpaper(model, new DisplayMonitor("DISPLAY1"), userSettings, displays);
    }

    [Fact]
    public void ChoosesTheRendererByWallpaperType()
    {
        Assert.IsType<Webview2Wallpaper>(Create(WallpaperType.url));
        Assert.IsType<MediaPlayerWallpaper>(Create(WallpaperType.video));
        // A gif goes to ImageWallpaper, not to the media player.
        Assert.IsType<ImageWallpaper>(Create(WallpaperType.gif));
        Assert.IsType<ProgramWallpaper>(Create(WallpaperType.application));
        Assert.IsType<SceneWallpaper>(Create(WallpaperType.RePKG));
    }

    [Fact]
    public void TypeWithoutRendererIsPluginNotFound()
    {
        // Both videostream and unknown reach the factory's not-found path rather than falling back
        // to some renderer.
        Assert.Throws<WallpaperFactory.PluginNotFoundException>(() => Create(WallpaperType.videostream));
        Assert.Throws<WallpaperFactory.PluginNotFoundException>(() => Create(WallpaperType.unknown));
    }
}
