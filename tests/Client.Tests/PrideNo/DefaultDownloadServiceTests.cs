/*
 * Checks that a downloader created by DefaultDownloadService fetches a file from LocalHttpServer
 * byte for byte, raises its completed event with no error, and sends a non-empty User-Agent.
 */
using System.ComponentModel;
using Client.Tests.Common;
using PrideNo.Services;
using Xunit;

namespace Client.Tests.PrideNo;

public class DefaultDownloadServiceTests
{
    [Fact]
    public async Task Downloader_FetchesTheFileFromTheServer_WithTheClientsUserAgent()
    {
        // 70,000 bytes cycling through 0 to 250, so a truncated or reordered download would not
        // match the expected array.
        var body = Enumerable.Range(0, 70_000).Select(i => (byte)(i % 251)).ToArray();
        string userAgent = null;
        using var server = new LocalHttpServer(request =>
        {
            userAgent = request.UserAgent;
            return (200, body);
        });

        var target = Path.Combine(Path.GetTempPath(), "prideno-dl-" + Guid.NewGuid().ToString("N") + ".bin");
        AsyncCompletedEventArgs completed = null;
        using (var downloader = new DefaultDownloadService().CreateDownloader())
        {
            downloader.DownloadFileCompleted += (_, e) => completed = e;
            // The 20-second WaitAsync keeps a stalled download from hanging the test run.
            await downloader.DownloadFileTaskAsync(server.BaseUrl + "wallpaper.pkg", target)
                .WaitAsync(TimeSpan.FromSeconds(20));
        }

        Assert.NotNull(completed);
        Assert.Null(completed.Error);
        Assert.Equal(body, await File.ReadAllBytesAsync(target));
        Assert.False(string.IsNullOrEmpty(userAgent));
        File.Delete(target);
    }
}
