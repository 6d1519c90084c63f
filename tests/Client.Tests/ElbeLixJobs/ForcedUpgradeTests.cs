using System.Diagnostics;
using System.Reflection;
using System.Text;
using Client.Tests.Common;
using Client.Tests.ElbeLix;
using global::Common.Helpers;
using global::Common.Models;
using global::ElbeLix.Services;
using Xunit;

namespace Client.Tests.ElbeLixJobs;

/// <summary>
/// The forced upgrade starts the updater (006 VelraNo) with one KEY=VALUE token per setting. The
/// helper here is a script that writes down the arguments it was started with, so the test sees
/// the command line as the updater receives it.
/// </summary>
[Collection("ElbeLix")]
public class ForcedUpgradeTests
{
    private static string Key(string name) =>
        (string)typeof(global::ElbeLix.App).Assembly.GetType("ElbeLix.AppLang")!
            .GetField(name, BindingFlags.Public | BindingFlags.Static)!.GetRawConstantValue()!;

    /// <summary>
    /// The forced check at every start (BackgroundController) clears the updater copies of earlier
    /// upgrades, not the log folder the server writes to, and then asks the server for the upgrade
    /// (none due here).
    /// </summary>
    [Fact]
    public async Task ForcedCheckClearsEarlierUpdaterCopiesAndKeepsTheLogs()
    {
        _ = ElbeLixServer.Instance;
        var asked = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        ElbeLixServer.Handler = request =>
        {
            if (!request.Url!.AbsolutePath.Contains("CheckUpgrade"))
            {
                return LocalHttpServer.Text(404, "{}");
            }
            asked.TrySetResult();
            return LocalHttpServer.Text(200, "{\"min_supported_version_code\":0,\"version_code\":0}");
        };
        var upgrade = global::ElbeLix.App.GetService<UpgradeService>();
        Directory.CreateDirectory(LogHelper.GetLogDir());
        var log = Path.Combine(LogHelper.GetLogDir(), "wallpaper_" + Guid.NewGuid().ToString("N") + ".log");
        File.WriteAllText(log, "log line");
        try
        {
            // An earlier upgrade's updater copy, made where the upgrade makes it.
            var copy = (string)typeof(UpgradeService).GetMethod("CreateTempDir", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(upgrade, null)!;
            Assert.True(Directory.Exists(copy));

            upgrade.CheckForceUpgrade();

            Assert.False(Directory.Exists(copy));
            Assert.True(File.Exists(log));
            await asked.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
        finally
        {
            File.Delete(log);
        }
    }

    [Fact]
    public async Task UpgradeHelperGetsTheKeyValueTokensVelraNoReads()
    {
        if (OperatingSystem.IsWindows())
        {
            return;
        }
        _ = ElbeLixServer.Instance;
        var dir = Directory.CreateTempSubdirectory("elbelix-upgrade-");
        try
        {
            var argsFile = Path.Combine(dir.FullName, "args.txt");
            var helper = Path.Combine(dir.FullName, "UpgradeHelper.sh");
            File.WriteAllText(helper, $"#!/bin/sh\nfor a in \"$@\"; do printf '%s\\n' \"$a\"; done > '{argsFile}'\n");
            File.SetUnixFileMode(helper, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);

            var resp = new CheckUpgradeResp
            {
                VersionName = "1.4.0",
                Tips = "fixes \"a\" and b",
                DownloadUrl = "https://download.test/setup.exe?v=1&k=2",
                FileMd5 = "0123456789abcdef0123456789abcdef",
            };
            var build = typeof(UpgradeService).GetMethod("BuildHelperArguments", BindingFlags.NonPublic | BindingFlags.Static)!;
            var commandLine = (string)build.Invoke(null, [resp, true])!;
            // Started as the updater is, from one command-line string split by the Windows rules
            // (the elevation verb itself exists only on Windows).
            using (var process = Process.Start(new ProcessStartInfo(helper) { Arguments = commandLine, UseShellExecute = false })!)
            {
                await process.WaitForExitAsync();
            }

            var tokens = File.ReadAllLines(argsFile);

            // VelraNo splits each token at the separator: the first part is the key, compared as
            // it stands; the rest, joined again, is the value.
            var values = tokens.Select(t => t.Split('=')).ToDictionary(p => p[0], p => string.Join("=", p.Skip(1)));
            Assert.DoesNotContain(tokens, t => t.StartsWith("--"));
            Assert.Equal("1.4.0", values[Key("AppConfigurationKey_2")]);
            Assert.Equal("fixes \"a\" and b", values[Key("AppConfigurationKey_4")]);
            Assert.Equal(resp.DownloadUrl, values[Key("AppConfigurationKey")]);
            Assert.Equal(resp.FileMd5, values[Key("AppConfigurationKey_1")]);
            Assert.True(bool.Parse(values[Key("AppConfigurationKey_3")]));
            // The HttpDNS switch is a flag, not a host.
            Assert.True(bool.TryParse(values[Key("AppConfigurationKey_5")], out _));
            // The domain map is URL-safe base64 of the configured text (here the default, no
            // logic setting is stored), decoded as VelraNo decodes it.
            var base64 = values[Key("AppConfigurationKey_6")].Replace('-', '+').Replace('_', '/');
            while (base64.Length % 4 != 0)
            {
                base64 += "=";
            }
            var defaultCommand = (string)typeof(global::ElbeLix.App).Assembly.GetType("ElbeLix.Constants+Upgrade")!
                .GetField("DefaultProcessCommand")!.GetRawConstantValue()!;
            Assert.Equal(defaultCommand, Encoding.UTF8.GetString(Convert.FromBase64String(base64)));
        }
        finally
        {
            dir.Delete(true);
        }
    }
}
