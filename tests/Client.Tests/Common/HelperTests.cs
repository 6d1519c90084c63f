/*
 * Covers small helpers: AES text encryption with keys of any length, an enum JSON converter that
 * tolerates unknown values, path comparison extensions, and URL checks. It also checks launcher
 * paths, which depend on a process-wide process type.
 */
using global::Common.Converters;
using global::Common.Extensions;
using global::Common.Helpers;
using global::Common.Utils;
using Newtonsoft.Json;
using Xunit;

namespace Client.Tests.Common;

public class HelperTests
{
    /// <summary>
    /// Low is the default (0) value, which the converter falls back to for the non-nullable
    /// property.
    /// </summary>
    public enum Quality { Low, Medium, High }

    public class Settings
    {
        [JsonConverter(typeof(TolerantEnumConverter))]
        public Quality Quality { get; set; }

        [JsonConverter(typeof(TolerantEnumConverter))]
        public Quality? Optional { get; set; }
    }

    [Fact]
    public void AesRoundTripsTextWithAnyKeyLength()
    {
        var secret = AESUtils.Encrypt("wallpaper 壁纸 #1", "k");

        Assert.NotEqual("wallpaper 壁纸 #1", secret);
        Assert.Equal("wallpaper 壁纸 #1", AESUtils.Decrypt(secret, "k"));
        // A 40-character key must work as well as a one-character one.
        Assert.Equal("wallpaper 壁纸 #1", AESUtils.Decrypt(AESUtils.Encrypt("wallpaper 壁纸 #1", new string('x', 40)), new string('x', 40)));
    }

    [Fact]
    public void AesDecryptWithTheWrongKeyGivesEmptyText()
    {
        // A wrong key yields an empty string rather than an exception.
        Assert.Equal("", AESUtils.Decrypt(AESUtils.Encrypt("data", "right-key"), "wrong-key"));
    }

    [Fact]
    public void TolerantEnumConverterReadsNamesIgnoringCaseAndFallsBackOnUnknownValues()
    {
        // Name matching ignores case, and a number is read as the enum value, so 1 gives Medium.
        var known = JsonConvert.DeserializeObject<Settings>("{\"Quality\":\"high\",\"Optional\":1}");
        // An unknown name gives default(Quality), which is Low, for the plain property and null
        // for the nullable one.
        var unknown = JsonConvert.DeserializeObject<Settings>("{\"Quality\":\"ultra\",\"Optional\":\"ultra\"}");

        Assert.Equal(Quality.High, known.Quality);
        Assert.Equal(Quality.Medium, known.Optional);
        Assert.Equal(Quality.Low, unknown.Quality);
        Assert.Null(unknown.Optional);
    }

    [Fact]
    public void PathExtensionsCompareNormalisedPathsAndParents()
    {
        var root = Path.Combine(Path.GetTempPath(), "pe-root");

        Assert.True((root + "/").EqualPath(root));
        Assert.True(root.IsParentPath(Path.Combine(root, "a", "b")));
        // A sibling whose name only starts with the root is not a child, and a path is not its own
        // parent.
        Assert.False(root.IsParentPath(root + "-other"));
        Assert.False(root.IsParentPath(root));
        Assert.True("/data/wall/main".IsEndsWithPath("wall/main"));
        Assert.True(Path.GetPathRoot(root)!.IsRootPath());
        // Returns the deepest existing ancestor: here the temp folder, without its trailing slash.
        Assert.Equal(Path.GetTempPath().TrimEnd('/'), Path.Combine(Path.GetTempPath(), "no", "such", "dir").GetExistingPathLevel());
    }

    [Fact]
    public void UriHelperRecognisesHttpAndVirtualHostAndAppendsNothingForNoParams()
    {
        Assert.True(UriHelper.isNetworkUrl("http://example.org/a"));
        Assert.False(UriHelper.isNetworkUrl("file:///c/a"));
        Assert.True(UriHelper.IsVirtualHost("http://" + global::Common.Constants.WebviewVirtualHost + "/index.html"));
        Assert.False(UriHelper.IsVirtualHost(""));
        // An empty parameter set leaves the URL unchanged, with no trailing question mark.
        Assert.Equal("http://x/a", UriHelper.AddParamsToUri("http://x/a", new Dictionary<string, string>()));
    }

    [Fact]
    public void LauncherPathsFollowTheProcessType()
    {
        var basePath = AppContext.BaseDirectory;

        Assert.Equal(basePath, LauncherHelper.CurrentAppRootPath());
        // CurrentAppPath lies one folder below the root: two parent steps plus a separator give
        // the base directory back.
        Assert.Equal(basePath, Path.GetDirectoryName(Path.GetDirectoryName(LauncherHelper.CurrentAppPath())) + Path.DirectorySeparatorChar);

        // The process type is process-wide, so finally sets it back to Default for later tests.
        LauncherHelper.SetCurrentProcessType(LauncherHelper.CurrentProcessType.Server);
        try
        {
            Assert.Equal(basePath.TrimEnd(Path.DirectorySeparatorChar), Path.GetDirectoryName(LauncherHelper.CurrentAppRootPath()));
        }
        finally
        {
            LauncherHelper.SetCurrentProcessType(LauncherHelper.CurrentProcessType.Default);
        }
    }
}
