using System.Reflection;
using App.Media;
using Xunit;

namespace Client.Tests.Render;

// ExtractPalette reads a System.Drawing.Bitmap (Windows only); its colour rules are run here on
// the pixel colours directly.
public class WallpaperColorAnalyzerTests
{
    private static T Call<T>(string name, params object[] args) =>
        (T)typeof(WallpaperColorAnalyzer).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, args)!;

    private static (int, int, int) Bytes(RgbColor c) =>
        ((int)(c.A() * 255 + 0.5f), (int)(c.a() * 255 + 0.5f), (int)(c.B() * 255 + 0.5f));

    [Fact]
    public void OverlayIsBlackOnLightAndWhiteOnDarkBackgrounds()
    {
        var light = new RgbColor(0.9f, 0.85f, 0.2f);
        var dark = new RgbColor(0.1f, 0.05f, 0.3f);

        Assert.Equal((0, 0, 0), Bytes(Call<RgbColor>("GetOverlayColor", light)));
        Assert.Equal((255, 255, 255), Bytes(Call<RgbColor>("GetOverlayColor", dark)));
    }

    [Fact]
    public void AccentTakesTheBetterContrastingCandidateElseTheOverlay()
    {
        var background = new RgbColor(0.1f, 0.1f, 0.1f);
        var nearBackground = new RgbColor(0.15f, 0.15f, 0.15f);
        var bright = new RgbColor(1f, 0.9f, 0.3f);
        var fallback = new RgbColor(1f, 1f, 1f);

        Assert.Equal(Bytes(bright), Bytes(Call<RgbColor>("PickAccentColor", background, bright, nearBackground, fallback)));
        Assert.Equal(Bytes(bright), Bytes(Call<RgbColor>("PickAccentColor", background, nearBackground, bright, fallback)));
        Assert.Equal(Bytes(fallback), Bytes(Call<RgbColor>("PickAccentColor", background, nearBackground, nearBackground, fallback)));
    }

    [Fact]
    public void PixelHueGoesToItsDegreeBucketAndBackToTheSameColour()
    {
        object[] args = { 1f, 0.5f, 0f, 0f, 0f, 0f, 0 };
        typeof(WallpaperColorAnalyzer).GetMethod("RgbToHsv", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, args);
        Assert.Equal(30, (int)args[6]);          // orange: hue 30 degrees
        Assert.Equal(1f, (float)args[4], 3);     // saturation
        var back = Call<RgbColor>("HsvToRgb", (float)args[3], (float)args[4], (float)args[5]);
        Assert.Equal((255, 127, 0), Bytes(back)); // channels are truncated, 127.5 gives 127
    }
}
