using global::ElbeLix.Services.ShareRecord;
using SkiaSharp;
using Xunit;

namespace Client.Tests.ElbeLix;

public class EndcardRendererTests
{
    [Fact]
    public void RendersTheEndcardToAPng()
    {
        var output = Path.Combine(Path.GetTempPath(), "endcard-" + Guid.NewGuid().ToString("N") + ".png");
        try
        {
            new EndcardRenderer().Render(new EndcardModel
            {
                UserNickname = "nick",
                WallpaperTitle = "title",
                WallpaperAuthor = "author",
                ActivityText = "activity"
            }, output, 640, 360);

            using var bitmap = SKBitmap.Decode(output);
            Assert.NotNull(bitmap);
            Assert.Equal(640, bitmap.Width);
            Assert.Equal(360, bitmap.Height);
            // The dark mask covers the corners (no card there).
            Assert.Equal(0xB2, bitmap.GetPixel(1, 1).Alpha);

            // A smaller card written over the larger one leaves none of its bytes behind: the file
            // ends with the PNG's closing chunk.
            new EndcardRenderer().Render(new EndcardModel(), output, 64, 64);
            Assert.Equal(new byte[] { 0xAE, 0x42, 0x60, 0x82 }, File.ReadAllBytes(output)[^4..]);
        }
        finally
        {
            File.Delete(output);
        }
    }

    [Fact]
    public void AnUnwritableOutputIsReportedAsEndcardRenderException()
    {
        // The output path is an existing folder, so the PNG cannot be written there.
        var output = Directory.CreateTempSubdirectory("endcard-").FullName;
        try
        {
            var e = Assert.Throws<EndcardRenderException>(() => new EndcardRenderer().Render(new EndcardModel(), output, 64, 64));
            Assert.NotNull(e.InnerException);
        }
        finally
        {
            Directory.Delete(output);
        }
    }
}
