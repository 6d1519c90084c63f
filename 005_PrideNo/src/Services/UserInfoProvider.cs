/*
 * Reads and writes per-user data kept in two JSON files under the config write location, using
 * Config.Net stores built anew for every access. Each access holds a GlobalFileMutex on the file's
 * path while its store is built and used, and releases it when the using block ends. Profile,
 * payment and phone writes go through WriteUserInfo, which refreshes the inherited reader
 * afterwards. Push switches and history values are read from and written to the file directly, and
 * categories are kept as a JSON string inside the history file.
 */
using System;
using System.IO;
using Common;
using Common.Helpers;
using Common.Interface;
using Common.Services;
using Config.Net;
using Newtonsoft.Json;
using PrideNo.Models;
using Serilog;

namespace PrideNo.Services;

/// <summary>
/// The UI process's user-info store: reads like UserInfoReaderImpl (the user info JSON file) and also
/// writes the profile, payment totals and visitor push switches there, plus the search/phone history
/// and the cached categories (IHistorySettings, history.json). Each write runs under the file's
/// GlobalFileMutex and reloads the reader.
/// </summary>
public class UserInfoProvider : UserInfoReaderImpl, IUserInfoReader
{
    private static string UserInfoPath => Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.Config), Common.Helpers.C.UserInfoJson);
    private static string HistoryPath => Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.Config), "history.json");

    public string[] Keywords
    {
        // Each get opens a fresh store, so it returns what the file holds at that moment rather
        // than a cached copy.
        get => History(h => h.Keywords);
        // The assignment lambda yields the assigned array, so the setter can use the same generic
        // History helper and discard its result.
        set => History(h => h.Keywords = value);
    }

    public string[] Phones
    {
        get => History(h => h.Phones);
        set => History(h => h.Phones = value);
    }

    public string Phone
    {
        get => GetPhoneNumber();
        set => WriteUserInfo(s => s.PhoneNumber = value);
    }

    /// <summary>The last category list loaded, kept as JSON; null when none was stored or it does not parse.</summary>
    public WallpaperCatetoryItem[] CachedCategories
    {
        get
        {
            // Parsing happens on every read; no parsed list is cached in memory.
            var json = History(h => h.CategoriesJson);
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                // Malformed JSON throws here, and the catch below turns that into null so callers
                // treat it as no cache.
                return JsonConvert.DeserializeObject<WallpaperCatetoryItem[]>(json);
            }
            catch (Exception e)
            {
                Log.Warning(e, "[UserInfo] cached categories unreadable");
                return null;
            }
        }
        // Setting null clears the stored JSON, so the getter then returns null at the empty-string
        // check.
        set => History(h => h.CategoriesJson = value == null ? null : JsonConvert.SerializeObject(value));
    }

    public bool EnableWallpaperPush() => ReadPush(s => s.EnableWallpaperPush);

    public bool EnableActivityPush() => ReadPush(s => s.EnableActivityPush);

    public void UpdateMeInfoBatch(string nickname, string avatar, string intro, bool verifiedAuthor, string verifyStatus, int wallpapers, string wallpapersDisplay)
    {
        WriteUserInfo(s =>
        {
            s.Nickname = nickname;
            s.Avatar = avatar;
            s.Intro = intro;
            s.VerifiedAuthor = verifiedAuthor;
            s.VerifyStatus = verifyStatus;
            s.Wallpapers = wallpapers;
            s.WallpapersDisplay = wallpapersDisplay;
        });
    }

    public void UpdatePaymentInfoBatch(int cumulativeOrder, int cumulativePayment, DateTime lastOrderTime, DateTime firstOrderTime)
    {
        WriteUserInfo(s =>
        {
            s.CumulativeOrder = cumulativeOrder;
            s.CumulativePayment = cumulativePayment;
            s.LastOrderTime = lastOrderTime;
            s.FirstOrderTime = firstOrderTime;
        });
    }

    public void UpdateVisitorSettingBatch(bool enableWallpaperPush, bool enableActivityPush)
    {
        var path = UserInfoPath;
        using (new GlobalFileMutex(path))
        {
            // A Config.Net JSON store writes each property assignment to the file, so both
            // switches are written while the mutex is held.
            var store = new ConfigurationBuilder<IVisitorPushSettings>().UseJsonFile(path).Build();
            store.EnableWallpaperPush = enableWallpaperPush;
            store.EnableActivityPush = enableActivityPush;
        }
    }

    private bool ReadPush(Func<IVisitorPushSettings, bool> read)
    {
        var path = UserInfoPath;
        using (new GlobalFileMutex(path))
        {
            return read(new ConfigurationBuilder<IVisitorPushSettings>().UseJsonFile(path).Build());
        }
    }

    private void WriteUserInfo(Action<IUserInfoSettings> write)
    {
        var path = UserInfoPath;
        using (new GlobalFileMutex(path))
        {
            write(new ConfigurationBuilder<IUserInfoSettings>().UseJsonFile(path).Build());
        }
        // This runs after the mutex is released, so the lock covers only the file write and not
        // the reload.
        Refresh();
    }

    private static T History<T>(Func<IHistorySettings, T> access)
    {
        var path = HistoryPath;
        using (new GlobalFileMutex(path))
        {
            return access(new ConfigurationBuilder<IHistorySettings>().UseJsonFile(path).Build());
        }
    }
}

/// <summary>The visitor's push switches, stored beside the user info.</summary>
public interface IVisitorPushSettings
{
    /// <summary>
    /// Config.Net maps these to JSON keys of the same names in the user info file, next to the
    /// IUserInfoSettings fields.
    /// </summary>
    bool EnableWallpaperPush { get; set; }
    bool EnableActivityPush { get; set; }
}
