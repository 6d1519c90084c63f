/*
 * Checks how ApplyResult maps error codes and the ErrorCode flags, and how wallpaper types are
 * detected from file suffixes under the local and remote support rules. It also checks
 * AppEnviroments selection read from and written to the environments settings file, which is
 * restored afterwards.
 */
using global::Common.App;
using global::Common.Consts;
using global::Common.Helpers;
using global::Common.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Client.Tests.Common;

public class ModelTests
{
    [Fact]
    public void ApplyResultTakesLevelAndMessageFromTheCodeAndKeepsACustomMessage()
    {
        var ok = ApplyResult.MakeInformation(ErrorCode.SUCCESS);
        var network = ApplyResult.MakeInformation(ErrorCode.NETWORK_ERROR);
        var cancelled = ApplyResult.MakeInformation(ErrorCode.CANCELED, "stopped by user");
        // WORKERW_ZERO has no entry of its own, so it takes the unknown-error level and text.
        var unlisted = ApplyResult.MakeInformation(ErrorCode.WORKERW_ZERO);

        Assert.Equal((true, (int)ApplyErrorLevel.Success), (ok.Success, ok.ErrorLevel));
        Assert.Equal((false, (int)ApplyErrorLevel.Error), (network.Success, network.ErrorLevel));
        Assert.Contains("network", network.ErrMsg);
        // A given message replaces the code's own text, and CANCELED is reported as Info, not
        // Error.
        Assert.Equal(("stopped by user", (int)ApplyErrorLevel.Info), (cancelled.ErrMsg, cancelled.ErrorLevel));
        Assert.Equal(((int)ApplyErrorLevel.Error, "Unknown error"), (unlisted.ErrorLevel, unlisted.ErrMsg));
        Assert.True(ErrorCode.INVALID_WALLPAPER_DIRECTORY.NeedRetry() && ErrorCode.INVALID_WALLPAPER_DIRECTORY.NeedBackendPost());
        Assert.False(ErrorCode.WALLPAPER_FORMAT_ERROR.NeedRetry());
    }

    [Fact]
    public void WallpaperTypeComesFromTheSuffixAndTheLocalAndRemoteRulesFilterIt()
    {
        Assert.Equal(WallpaperType.video, WallpaperTypeHelper.GetWallpaperTypeBySuffix(".mp4"));
        Assert.Equal(WallpaperType.picture, WallpaperTypeHelper.GetWallpaperTypeBySuffix(".png"));
        // An unknown suffix gives false with type unknown. The file need not exist, here or in the
        // IsLocalSupport call, which also accepts an upper-case suffix.
        Assert.False(WallpaperTypeHelper.IsSupport("/tmp/none/clip.xyz", out var unknown));
        Assert.Equal(WallpaperType.unknown, unknown);
        Assert.True(WallpaperTypeHelper.IsLocalSupport(new FileInfo("/tmp/none/clip.MP4"), out var video));
        Assert.Equal(WallpaperType.video, video);
        Assert.True(WallpaperTypeHelper.IsRemoteSupport(WallpaperType.ddproject));
        // ddproject is accepted remotely but not for local files.
        Assert.False(WallpaperTypeHelper.IsLocalSupport(WallpaperType.ddproject));
    }

    [Fact]
    public void EnvironmentChoiceComesFromTheSettingsFileAndIsWrittenBack()
    {
        DirectoryHelper.MakeSureDirectory();
        var path = global::Common.Constants.CommonPaths.EnviromentsPath;
        // Keeps the current file content, or null if the file is absent, so finally can put it
        // back; Write(null) deletes the file.
        var before = File.Exists(path) ? File.ReadAllText(path) : null;
        try
        {
            EnvironmentFile.Write("{\"SelectedEnv\":\"Custom\",\"CustomLogicApi\":\"https://custom.example/graphql\",\"CustomLogicPush\":\"wss://custom.example/sub\"}");

            Assert.Equal("https://custom.example/graphql", AppEnviroments.LogicApi);
            Assert.Equal("wss://custom.example/sub", AppEnviroments.LogicPush);
            Assert.Equal((int)AppEnvEnum.Custom, AppEnviroments.CurrentIndex);
            // A Custom selection is not Release.
            Assert.False(AppEnviroments.IsRelease);

            // SetEnv writes the choice into the file and switches LogicApi at once.
            AppEnviroments.SetEnv(AppEnvEnum.Preview);

            Assert.Equal("Preview", (string)JObject.Parse(File.ReadAllText(path))["SelectedEnv"]);
            Assert.Equal("https://app-preview-api.example/graphql", AppEnviroments.LogicApi);
        }
        finally
        {
            EnvironmentFile.Write(before);
        }
    }
}
