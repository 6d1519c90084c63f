using System.Drawing;
using App.Media;
using Xunit;

namespace Client.Tests.Render;

/// <summary>A test that runs only on Windows: System.Drawing's Bitmap is Windows-only from .NET 7 on.</summary>
public sealed class WindowsFactAttribute : FactAttribute
{
    public WindowsFactAttribute()
    {
        if (!OperatingSystem.IsWindows()) Skip = "System.Drawing.Bitmap needs Windows";
    }
}

/// <summary>The palette the media session shows, from the thumbnail as MediaCapture hands it over.</summary>
public class WallpaperColorAnalyzerTests
{
    private static (int, int, int) Bytes(RgbColor c) =>
        ((int)(c.Red() * 255 + 0.5f), (int)(c.Green() * 255 + 0.5f), (int)(c.Blue() * 255 + 0.5f));

    private static SlotSet Analyse(Color color)
    {
        using var bitmap = new Bitmap(4, 4);
        for (var y = 0; y < 4; y++)
            for (var x = 0; x < 4; x++)
                bitmap.SetPixel(x, y, color);
        return WallpaperColorAnalyzer.ExtractPalette(bitmap);
    }

    [WindowsFact]
    public void TheDominantHueLeads_AndTheOverlayIsBlackOnLightAndWhiteOnDarkImages()
    {
        var light = Analyse(Color.FromArgb(255, 128, 0));
        var dark = Analyse(Color.FromArgb(20, 10, 60));

        // Orange falls in the 30-degree bucket, which gives back its whole-degree colour.
        Assert.Equal((255, 127, 0), Bytes(light.GetFirst()));
        Assert.Equal((0, 0, 0), Bytes(light.GetFifth()));
        Assert.Equal((255, 255, 255), Bytes(dark.GetFifth()));
    }
}
