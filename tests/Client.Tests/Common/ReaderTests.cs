/*
 * Tests the file-backed readers: UserTokenReaderImpl over settings.json, UserInfoReaderImpl over
 * the user info file, and UserBehaviorReaderImpl over the behavior records file. Each test writes
 * the file, builds a reader, and checks both the values read and what the reader writes back.
 */
using global::Common.Helpers;
using global::Common.Services;
using global::Common.UI.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Client.Tests.Common;

public class ReaderTests
{
    /// <summary>
    /// The path of a named file in the Config write location.
    /// </summary>
    private static string ConfigFile(string name) => Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.Config), name);

    [Fact]
    public void TokenReaderReadsSettingsAndClearingTheVisitorWritesTheFile()
    {
        var path = Path.Combine(DirectoryHelper.WriteLocation(), "settings.json");
        File.WriteAllText(path, "{\"DeviceId\":\"dev-9\",\"UserId\":\"u1\",\"Token\":\"t1\",\"Encrypt\":\"e\",\"RegisterTime\":1700000000,\"IsNew\":true,\"VisitorId\":\"v1\",\"VisitorToken\":\"vt\"}");

        var reader = new UserTokenReaderImpl();
        var info = reader.GetTokenInfo();

        Assert.True(reader.IsLogin());
        // Token and visitor id are both present, so the reader counts as logged in and as a
        // visitor at once.
        Assert.True(reader.IsVisitor());
        Assert.Equal("dev-9", reader.GetDeviceId());
        // Phone is absent from the file and reads as empty; Debug defaults to false.
        Assert.Equal(("u1", "t1", "e", 1700000000L, "", true, false), (info.UserId, info.Token, info.Encrypt, info.RegisterTime, info.Phone, info.IsNew, info.Debug));

        reader.ClearVisitorInfo();

        Assert.False(reader.IsVisitor());
        var saved = JObject.Parse(File.ReadAllText(path));
        // Clearing writes the visitor id as empty while the token stays.
        Assert.Equal("", (string)saved["VisitorId"]);
        Assert.Equal("t1", (string)saved["Token"]);
    }

    [Fact]
    public void TokenReaderGivesAMissingDeviceIdAValueAndKeepsIt()
    {
        var path = Path.Combine(DirectoryHelper.WriteLocation(), "settings.json");
        File.WriteAllText(path, "{\"Token\":\"t\"}");

        // With no DeviceId in the file, one is made and saved, so a new reader returns the same
        // value.
        var first = new UserTokenReaderImpl().GetDeviceId();

        Assert.False(string.IsNullOrEmpty(first));
        Assert.Equal(first, (string)JObject.Parse(File.ReadAllText(path))["DeviceId"]);
        Assert.Equal(first, new UserTokenReaderImpl().GetDeviceId());
    }

    [Fact]
    public void UserInfoReaderReadsTheUserFile()
    {
        var path = ConfigFile(global::Common.Helpers.C.UserInfoJson);
        var userFile = "{\"IsVip\":true,\"Nickname\":\"neo\",\"VerifiedAuthor\":true,\"CumulativePayment\":128,\"Wallpapers\":4,\"FirstOrderTime\":\"2024-05-01T08:00:00\"}";
        File.WriteAllText(path, userFile);

        var reader = new UserInfoReaderImpl();
        var me = reader.GetMeUserInfo();

        Assert.True(reader.IsVip());
        // IsCreator is true for this file, which sets VerifiedAuthor.
        Assert.True(reader.IsCreator());
        Assert.Equal(128, reader.CumulativePayment());
        Assert.Equal(new DateTime(2024, 5, 1, 8, 0, 0), reader.GetFirstOrderTime());
        Assert.Equal(("neo", 4), (me.Nickname, me.Wallpapers));

        // A user file that does not parse reads as an empty one (the file is put back for the tests after).
        File.WriteAllText(path, "{\"IsVip\":");
        var unreadable = new UserInfoReaderImpl();
        // The file is restored before the asserts, yet the reader still sees nothing: it read the
        // broken file when it was built.
        File.WriteAllText(path, userFile);
        Assert.False(unreadable.IsVip());
        Assert.Null(unreadable.GetMeUserInfo());
    }

    [Fact]
    public void BehaviorReaderReadsFlagsAndKeepsTheNewestIdsWithinTheLimit()
    {
        File.WriteAllText(ConfigFile(global::Common.Helpers.C.BehaviorRecordsJson), "{\"HasAppLastCrashed\":true,\"HasShownUpgradeVersion\":3,\"GameBindTipsNeverNotifyWallpaperIds\":\"a,,b\"}");
        var reader = new UserBehaviorReaderImpl();
        var changes = 0;
        reader.ChangedHandler += (_, _) => changes++;

        Assert.True(reader.HasAppLastCrashed);
        Assert.Equal(3, reader.HasShownUpgradeVersion);
        // The empty entry between the commas is dropped.
        Assert.Equal(new[] { "a", "b" }, reader.GetGameBindTipsNeverNotifyWallpaperIds());

        // With maxCount 2, adding c drops the oldest entry, a.
        reader.AppendGameBindTipsNeverNotifyWallpaperId("c", maxCount: 2);
        reader.HasAppLastCrashed = false;

        Assert.Equal(new[] { "b", "c" }, reader.GetGameBindTipsNeverNotifyWallpaperIds());
        // Two updates, but only one ChangedHandler call.
        Assert.Equal(1, changes);
        var saved = JObject.Parse(File.ReadAllText(ConfigFile(global::Common.Helpers.C.BehaviorRecordsJson)));
        Assert.Equal("b,c", (string)saved["GameBindTipsNeverNotifyWallpaperIds"]);
        Assert.False((bool)saved["HasAppLastCrashed"]);
        // A new reader reads the saved false.
        Assert.False(new UserBehaviorReaderImpl().HasAppLastCrashed);
    }
}
