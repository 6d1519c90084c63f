/*
 * Builds updater command lines from key-value pairs, passes them to App.ParseArguments, and checks
 * the filled request, its IsValid rule and its DownloadAsync against LocalHttpServer. The download
 * tests pass either the body's own MD5 or the hash of a different buffer. The failover test
 * depends on ParseArguments registering the domain map in the shared CdnFailoverRegistry before
 * DownloadAsync runs.
 */
using System.Security.Cryptography;
using System.Text;
using Common.Net;
using Strings;
using Xunit;
using UpgradeApp = VelraNo.App;

namespace Client.Tests.VelraNo;

/// <summary>
/// The updater's jobs that run without WinUI: the arguments read into the update request
/// (App.ParseArguments, as App.StartUpgrade calls it) and the download of that request
/// (DefaultDownloadService through the view model) from a listener on 127.0.0.1.
/// The keys are the table's own (StringTable.GetString13..23), whatever their text.
/// </summary>
public class UpgradeTests
{
    /// <summary>
    /// Joins key and value with the table's separator string, the same string the parser has to
    /// split on.
    /// </summary>
    private static string Arg(string key, string value) => key + StringTable.GetString13() + value;

    /// <summary>URL-safe base64 of the JSON, as the caller sends it (no padding: the JSON is
    /// lengthened to a multiple of 3 bytes).</summary>
    private static string DomainMap(string json)
    {
        while (Encoding.UTF8.GetByteCount(json) % 3 != 0) json += " ";
        // Worked case: 7 bytes of JSON get two spaces to reach 9 bytes, which encode to 12
        // characters with no '='.
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).Replace('+', '-').Replace('/', '_');
    }

    /// <summary>
    /// Passes only version, URL and checksum, plus the domain map when one is given.
    /// </summary>
    private static string[] Request(string url, string md5, string map = null)
    {
        var args = new List<string>
        {
            Arg(StringTable.GetString14(), "1.3.24.0"),
            Arg(StringTable.GetString16(), url),
            Arg(StringTable.GetString17(), md5),
        };
        if (map != null) args.Add(Arg(StringTable.GetString23(), map));
        return args.ToArray();
    }

    /// <summary>
    /// The expected checksum is passed as lowercase hex.
    /// </summary>
    private static string Md5(byte[] data) => Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();

    [Fact]
    public void Arguments_fill_the_request_and_register_the_backup_domains()
    {
        // Api gets two backups and one blank entry, and a second key holds a string instead of a
        // list. The counts below expect the blank entry dropped (1 + 2 = 3) and the string-valued
        // host to keep only itself.
        var map = DomainMap("{\"api.velra-args.test\":[\"b1.velra-args.test\",\" \",\"b2.velra-args.test\"],\"skipped.velra-args.test\":\"x\"}");
        // The description contains the separator itself, so keeping the whole text requires
        // splitting each argument only at its first separator.
        var description = "line one" + StringTable.GetString13() + "line two";

        var request = UpgradeApp.ParseArguments(new[]
        {
            Arg(StringTable.GetString14(), "1.3.24.0"),
            Arg(StringTable.GetString15(), description),
            Arg(StringTable.GetString16(), "https://api.velra-args.test/setup.exe"),
            Arg(StringTable.GetString17(), "0123abcd"),
            Arg(StringTable.GetString18(), "true"),
            "no-separator-here",
            Arg(StringTable.GetString23(), map),
        });

        Assert.Equal("1.3.24.0", request.VersionName);
        Assert.Equal(description, request.VersionDescription);
        Assert.Equal("https://api.velra-args.test/setup.exe", request.DownloadUrl);
        Assert.Equal("0123abcd", request.FileMd5);
        Assert.True(request.ForceUpgrade);
        Assert.True(request.IsValid());
        // Taken from the app's service container, whose registry these counts show ParseArguments
        // has filled.
        var registry = UpgradeApp.GetService<CdnFailoverRegistry>();
        Assert.Equal(3, registry.GetDomainCount("https://api.velra-args.test/setup.exe"));
        Assert.Equal(1, registry.GetDomainCount("https://skipped.velra-args.test/setup.exe"));
    }

    [Fact]
    public void A_request_without_a_checksum_is_not_valid()
    {
        var request = UpgradeApp.ParseArguments(new[]
        {
            Arg(StringTable.GetString14(), "1.3.24.0"),
            Arg(StringTable.GetString16(), "https://api.velra-args.test/setup.exe"),
        });

        // IsValid is false without the checksum, even though the version and URL are present.
        Assert.False(request.IsValid());
    }

    [Fact]
    public async Task The_installer_is_downloaded_and_its_MD5_checked()
    {
        var body = RandomNumberGenerator.GetBytes(200_000);
        using var server = new LocalHttpServer(body);
        // A GUID in the file name keeps this run from meeting a file left by an earlier one.
        var request = UpgradeApp.ParseArguments(Request($"http://127.0.0.1:{server.Port}/velra-ok-{Guid.NewGuid():N}.bin", Md5(body)));

        var file = await request.DownloadAsync(CancellationToken.None);

        Assert.NotNull(file);
        Assert.Equal(body, File.ReadAllBytes(file));
        Assert.Equal(100, request.Progress);
        Assert.False(request.HasFailed);
        File.Delete(file);
    }

    [Fact]
    public async Task A_download_with_another_MD5_is_reported_as_failed()
    {
        var body = RandomNumberGenerator.GetBytes(1000);
        using var server = new LocalHttpServer(body);
        // The expected hash is taken from a one-byte buffer, so it does not match the 1000-byte
        // body.
        var request = UpgradeApp.ParseArguments(Request($"http://127.0.0.1:{server.Port}/velra-bad-{Guid.NewGuid():N}.bin", Md5(new byte[] { 1 })));

        var file = await request.DownloadAsync(CancellationToken.None);

        // A mismatch gives no file path and sets HasFailed.
        Assert.Null(file);
        Assert.True(request.HasFailed);
    }

    [Fact]
    public async Task The_backup_domain_is_used_when_the_first_host_fails()
    {
        var body = Encoding.UTF8.GetBytes("installer from the backup domain");
        using var server = new LocalHttpServer(body);
        server.FailingHosts.Add("localhost");
        var request = UpgradeApp.ParseArguments(Request($"http://localhost:{server.Port}/velra-failover-{Guid.NewGuid():N}.bin", Md5(body),
            DomainMap("{\"localhost\":[\"127.0.0.1\"]}")));

        var file = await request.DownloadAsync(CancellationToken.None);

        Assert.NotNull(file);
        Assert.Equal(body, File.ReadAllBytes(file));
        Assert.Contains("localhost", server.RequestHosts);
        // The first host was tried, and the last request arrived under the backup's name.
        Assert.Equal("127.0.0.1", server.RequestHosts[^1]);
        File.Delete(file);
    }
}
