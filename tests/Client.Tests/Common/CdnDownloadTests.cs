/*
 * Tests CDN failover downloads. A registry maps a primary host to its backups, and
 * CdnFailoverDownloadHelper downloads through it, reports progress and builds report fields.
 * CdnFailoverManager is checked for moving its domain ring after repeated failures, and
 * SimpleDownloadHelper for the plain single-request path. Downloads go to a per-instance temp
 * folder that Dispose removes.
 */
using global::Common.Net;
using Xunit;

namespace Client.Tests.Common;

public class CdnDownloadTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("cdn-tests").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// 300,000 non-constant bytes, so a truncated or reordered file fails the byte comparison.
    /// </summary>
    private static readonly byte[] Payload = Enumerable.Range(0, 300_000).Select(i => (byte)(i % 251)).ToArray();

    [Fact]
    public async Task FailoverDownloadMovesFromADeadPrimaryToTheBackupAndReportsIt()
    {
        using var server = new LocalHttpServer(_ => (200, Payload));
        var registry = new CdnFailoverRegistry();
        // Nothing listens on 127.0.0.2, so every try on the primary is refused.
        registry.Register("127.0.0.2", ["127.0.0.1"]);
        var helper = new CdnFailoverDownloadHelper(registry);
        double? lastProgress = null;
        helper.ProgressChanged += (total, done, percent) => lastProgress = percent;
        var dest = Path.Combine(_dir, "pkg.bin");

        // The URL names the dead primary with the live server's port; the backup keeps that port
        // and path.
        var path = await helper.DownloadAsync($"http://127.0.0.2:{server.Port}/pkg.bin", dest, CancellationToken.None);

        Assert.Equal(dest, path);
        Assert.Equal(Payload, File.ReadAllBytes(dest));
        Assert.Equal(100, lastProgress);
        var fields = helper.BuildReportFields();
        Assert.Equal(ReportFieldsCdnFailover.RuleMatched, fields[ReportFieldsCdnFailover.KeyIsCdnFailover]);
        // The report fields record that the rule matched, a count of 3, and the backup domain that
        // finally served the file.
        Assert.Equal(3, fields[ReportFieldsCdnFailover.KeyCdnCnt]);
        Assert.Equal("127.0.0.1", fields[ReportFieldsCdnFailover.KeyCdnDomain]);
    }

    [Fact]
    public async Task UnregisteredHostTriesThreeTimesThenThrowsTheLastError()
    {
        using var server = new LocalHttpServer(_ => LocalHttpServer.Text(404, "missing"));
        var helper = new CdnFailoverDownloadHelper(new CdnFailoverRegistry());

        // A 404 from a host with no registered backups is tried 3 times, then the last
        // HttpRequestException is rethrown.
        await Assert.ThrowsAsync<HttpRequestException>(() =>
            helper.DownloadAsync(server.BaseUrl + "gone.bin", Path.Combine(_dir, "gone.bin"), CancellationToken.None));

        Assert.Equal(3, server.Requests.Count);
    }

    [Fact]
    public void TenFailuresOnTheCurrentDomainMoveTheRingToTheNextBackup()
    {
        var manager = new CdnFailoverManager();
        manager.SetDomainRing("cdn-a.example", ["cdn-b.example"]);
        const string url = "https://cdn-a.example/files/x.zip?v=1";

        // Nine failures stay below the switch point.
        for (var i = 0; i < 9; i++)
        {
            manager.ReportFailure(manager.GetAdvice(url, 0));
        }
        Assert.Equal("cdn-a.example", manager.GetAdvice(url, 0).Domain);

        // The tenth failure on the current domain moves the ring on.
        manager.ReportFailure(manager.GetAdvice(url, 0));
        var advice = manager.GetAdvice(url, 0);

        Assert.Equal("cdn-b.example", advice.Domain);
        // DomainIndex 0 is the first entry in the backup list; the URL keeps its path and query,
        // with only the host swapped.
        Assert.Equal(0, advice.DomainIndex);
        Assert.Equal("https://cdn-b.example/files/x.zip?v=1", advice.Url);
    }

    [Fact]
    public async Task SimpleDownloadWritesTheBodyAndReturnsNullOnHttpError()
    {
        using var server = new LocalHttpServer(req => req.Url!.AbsolutePath == "/ok.bin" ? (200, Payload) : LocalHttpServer.Text(500, "boom"));
        var dest = Path.Combine(_dir, "ok.bin");

        // Returns the output path on success and null on an HTTP error status, leaving no file
        // behind.
        var path = await SimpleDownloadHelper.DownloadFile(server.BaseUrl + "ok.bin", outputFilePath: dest);
        var failed = await SimpleDownloadHelper.DownloadFile(server.BaseUrl + "bad.bin", outputFilePath: Path.Combine(_dir, "bad.bin"));

        Assert.Equal(dest, path);
        Assert.Equal(Payload, File.ReadAllBytes(dest));
        Assert.Null(failed);
        Assert.False(File.Exists(Path.Combine(_dir, "bad.bin")));
    }
}
