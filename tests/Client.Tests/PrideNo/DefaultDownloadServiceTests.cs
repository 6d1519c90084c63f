using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using PrideNo.Services;
using Xunit;

namespace Client.Tests.PrideNo;

public class DefaultDownloadServiceTests
{
    [Fact]
    public async Task Downloader_FetchesTheFileFromTheServer_WithTheClientsUserAgent()
    {
        var body = Enumerable.Range(0, 70_000).Select(i => (byte)(i % 251)).ToArray();
        var port = FreePort();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        string userAgent = null;
        var server = Task.Run(async () =>
        {
            // Serves a bounded number of requests, then stops with the listener.
            for (int i = 0; i < 4 && listener.IsListening; i++)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(10)); }
                catch { return; }
                userAgent = ctx.Request.UserAgent;
                ctx.Response.ContentLength64 = body.Length;
                if (ctx.Request.HttpMethod != "HEAD")
                    await ctx.Response.OutputStream.WriteAsync(body);
                ctx.Response.Close();
            }
        });

        var target = Path.Combine(Path.GetTempPath(), "prideno-dl-" + Guid.NewGuid().ToString("N") + ".bin");
        AsyncCompletedEventArgs completed = null;
        using (var downloader = new DefaultDownloadService().CreateDownloader())
        {
            downloader.DownloadFileCompleted += (_, e) => completed = e;
            await downloader.DownloadFileTaskAsync($"http://127.0.0.1:{port}/wallpaper.pkg", target)
                .WaitAsync(TimeSpan.FromSeconds(20));
        }
        listener.Stop();

        Assert.NotNull(completed);
        Assert.Null(completed.Error);
        Assert.Equal(body, await File.ReadAllBytesAsync(target));
        Assert.False(string.IsNullOrEmpty(userAgent));
        File.Delete(target);
    }

    private static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }
}
