/*
 * Checks that the carousel playlist lives in one shared file. Each new CarouselSettingsService
 * reads that file, and each Add or Remove writes it back, so separate instances see each other's
 * changes. Every test deletes the file first, and the "carousel file" collection keeps these tests
 * from running at the same time as other tests in that collection.
 */
using Common.Consts;
using Common.Rpc.Models;
using WallpaperRender.Models;
using WallpaperRender.Services;
using Xunit;
using static Common.Constants;

namespace Client.Tests.Render;

[Collection("carousel file")]
public class CarouselSettingsServiceTests
{
    [Fact]
    public void PlaylistIsWrittenToTheSharedFileAndReadBackByAnotherInstance()
    {
        // Deleting the file first makes the playlist start empty, whatever an earlier run left
        // behind.
        if (File.Exists(CommonPaths.CarouselWallpapersPath)) File.Delete(CommonPaths.CarouselWallpapersPath);
        var first = new CarouselSettingsService();
        first.Add(new CarouselWallpaperModel("a", "/w/a", WallpaperType.video, "1920x1080", "a.png"));
        first.Add(new CarouselWallpaperModel("b", "/w/b", WallpaperType.scene, "3840x2160", "b.png") { Status = CarouselWallpaperStatus.Running });
        // Re-adding an id replaces the entry and moves it to the end.
        first.Add(new CarouselWallpaperModel("a", "/w/a2", WallpaperType.video, "1920x1080", "a.png"));

        // A fresh instance only sees what the first one wrote to the file, not what it holds in
        // memory.
        var second = new CarouselSettingsService();
        Assert.Equal(new[] { "b", "a" }, second.CarouselWallpapers.Select(w => w.Id));
        Assert.Equal("/w/a2", second.CarouselWallpapers[1].Path);
        Assert.True(second.Running("b"));
        Assert.False(second.Running("a"));

        second.Remove("b");
        Assert.Equal(new[] { "a" }, new CarouselSettingsService().CarouselWallpapers.Select(w => w.Id));
        // The first instance still holds "b" in memory; its next change keeps the other's removal.
        first.Add(new CarouselWallpaperModel("c", "/w/c", WallpaperType.video, "1920x1080", "c.png"));
        // Expecting a then c, with no b, shows that Add does not write back the stale in-memory
        // list.
        Assert.Equal(new[] { "a", "c" }, new CarouselSettingsService().CarouselWallpapers.Select(w => w.Id));
    }

    [Fact]
    public void MissingFileStartsAnEmptyPlaylistAndWritesIt()
    {
        if (File.Exists(CommonPaths.CarouselWallpapersPath)) File.Delete(CommonPaths.CarouselWallpapersPath);
        var service = new CarouselSettingsService();
        Assert.Empty(service.CarouselWallpapers);
        // The constructor writes the file at once, before any Add, holding an empty JSON array.
        Assert.Equal("[]", File.ReadAllText(CommonPaths.CarouselWallpapersPath).Trim());
    }
}
