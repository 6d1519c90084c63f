/*
 * Keeps per-user behavior flags in a JSON file under the app's write location, using a
 * Config.Net-built IBehaviorRecords. The flags cover guides shown or closed, dialog choices, the
 * last upgrade version shown, the last open time and per-game id lists. Each setter wraps its
 * write in a GlobalFileMutex built from the file path, while getters read the records without
 * taking it. The constructor calls Refresh, which loads the records and works out whether this is
 * the first open of the day. Separate static methods keep a list of wallpaper resolution
 * preferences as JSON in a registry value under the current user, independent of any instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Interface;
using Common.Extensions;
using Common.Helpers;
using Common.Rpc.Models;
using Common.Utils;
using Config.Net;
using PrideNo.Utils;
using Newtonsoft.Json;
using Serilog;
using Microsoft.Win32;
using PrideNo.Models;

namespace PrideNo.Services;


/// <summary>
/// Data holder pairing applied wallpaper information with an optional title; either may be null.
/// </summary>
public class UserPropertyConfig
{
    public ApplyedInformation? ApplyedWallpaper { get; set; }

    public string? Title { get; set; }
}

public class UserBehaviorProvider : IUserBehaviorReader
{
    public event EventHandler ChangedHandler;

    /// <summary>
    /// The field initializer runs before the constructor body, so the path is ready when the
    /// constructor calls Refresh. The same string names both the JSON file and the mutex.
    /// </summary>
    private string filePath = System.IO.Path.Combine(DirectoryHelper.WriteLocation(), KeyUtils.GetStaticStr());

    /// <summary>
    /// Every property forwards to this object, and Refresh replaces it wholesale. Until the
    /// constructor's Refresh runs it is null.
    /// </summary>
    private IBehaviorRecords _records;

    /// <summary>
    /// Set only by Refresh, from the last-open time stored at that moment.
    /// </summary>
    private bool _isFirstOpenOfToday;

    public bool IsFirstOpenOfToday => _isFirstOpenOfToday;

    public bool HasChangedMultiDisplayConfig
    {
        get => _records.HasChangedMultiDisplayConfig;
        set
        {
            // The lock covers only the assignment.
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasChangedMultiDisplayConfig = value;
            }

            // This is the only setter that raises ChangedHandler. It is raised only when there is
            // a subscriber, after the write has completed.
            ChangedHandler?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// There is no setter, so this class only reads the flag.
    /// </summary>
    public bool HasTriggeredScreenSaverConfigure => _records.HasTriggeredScreenSaverConfigure;

    /// <summary>
    /// The flag properties below all follow one pattern: an unlocked read and a write inside the
    /// file mutex.
    /// </summary>
    public bool HasConfigWallpaperProperty
    {
        get => _records.HasConfigWallpaperProperty;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasConfigWallpaperProperty = value;
            }
        }
    }

    /// <summary>
    /// UpgradeService.CheckUpgrade skips automatic prompts while this value is at least the server
    /// version code. It stores the server code here after showing the upgrade window.
    /// </summary>
    public int HasShownUpgradeVersion
    {
        get => _records.HasShownUpgradeVersion;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownUpgradeVersion = value;
            }
        }
    }

    public bool HasShownWallpaperGuide
    {
        get => _records.HasShownWallpaperGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperGuide = value;
            }
        }
    }

    public bool HasClosedWallpaperGuide
    {
        get => _records.HasClosedWallpaperGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasClosedWallpaperGuide = value;
            }
        }
    }
        public bool HasClosedQualityGuide
    {
        get => _records.HasClosedQualityGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasClosedQualityGuide = value;
            }
        }
    }

    public bool HasShownWallpaperMouseGuide
    {
        get => _records.HasShownWallpaperMouseGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperMouseGuide = value;
            }
        }
    }

    public bool HasClosedWallpaperMouseGuide
    {
        get => _records.HasClosedWallpaperMouseGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasClosedWallpaperMouseGuide = value;
            }
        }
    }

    public bool HasShownWallpaperMusicGuide
    {
        get => _records.HasShownWallpaperMusicGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperMusicGuide = value;
            }
        }
    }

    public bool HasClosedWallpaperMusicGuide
    {
        get => _records.HasClosedWallpaperMusicGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasClosedWallpaperMusicGuide = value;
            }
        }
    }

    public bool HasShownWallpaperCustomGuide
    {
        get => _records.HasShownWallpaperCustomGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperCustomGuide = value;
            }
        }
    }

    public bool HasClosedWallpaperCustomGuide
    {
        get => _records.HasClosedWallpaperCustomGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasClosedWallpaperCustomGuide = value;
            }
        }
    }

    public bool HasShownWallpaperTimeGuide
    {
        get => _records.HasShownWallpaperTimeGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperTimeGuide = value;
            }
        }
    }

    public bool HasClosedWallpaperTimeGuide
    {
        get => _records.HasClosedWallpaperTimeGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasClosedWallpaperTimeGuide = value;
            }
        }
    }

    public bool HasShownWallpaperMonitorGuide
    {
        get => _records.HasShownWallpaperMonitorGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperMonitorGuide = value;
            }
        }
    }

    public bool HasClosedWallpaperMonitorGuide
    {
        get => _records.HasClosedWallpaperMonitorGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasClosedWallpaperMonitorGuide = value;
            }
        }
    }

    public bool HasShownWallpaperCloudMusicGuide
    {
        get => _records.HasShownWallpaperCloudMusicGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperCloudMusicGuide = value;
            }
        }
    }

    public bool HasClosedWallpaperCloudMusicGuide
    {
        get => _records.HasClosedWallpaperCloudMusicGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasClosedWallpaperCloudMusicGuide = value;
            }
        }
    }

    public bool HasShownWallpaperGameGuide
    {
        get => _records.HasShownWallpaperGameGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperGameGuide = value;
            }
        }
    }

    public bool HasClosedWallpaperGameGuide
    {
        get => _records.HasClosedWallpaperGameGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasClosedWallpaperGameGuide = value;
            }
        }
    }

    public bool HasShownWallpaperHarmonizationGuide
    {
        get => _records.HasShownWallpaperHarmonizationGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperHarmonizationGuide = value;
            }
        }
    }

    public bool HasClosedWallpaperHarmonizationGuide
    {
        get => _records.HasClosedWallpaperHarmonizationGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasClosedWallpaperHarmonizationGuide = value;
            }
        }
    }

    public bool HasShownCloudMusicLoginGuide
    {
        get => _records.HasShownCloudMusicLoginGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownCloudMusicLoginGuide = value;
            }
        }
    }

    public bool HasGuidedCloudMusicLoginFromWallpaper
    {
        get => _records.HasGuidedCloudMusicLoginFromWallpaper;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasGuidedCloudMusicLoginFromWallpaper = value;
            }
        }
    }

    public bool HasShownWallpaperFirstSet
    {
        get => _records.HasShownWallpaperFirstSet;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperFirstSet = value;
            }
        }
    }

    public bool HasShownDeviceRequirement
    {
        get => _records.HasShownDeviceRequirement;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownDeviceRequirement = value;
            }
        }
    }

    public bool HasShownWallpaperUseAlbum
    {
        get => _records.HasShownWallpaperUseAlbum;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownWallpaperUseAlbum = value;
            }
        }
    }

    /// <summary>
    /// A plain stored flag; nothing in this class sets it automatically.
    /// </summary>
    public bool HasAppLastCrashed
    {
        get => _records.HasAppLastCrashed;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasAppLastCrashed = value;
            }
        }
    }

    public bool HasTriggeredAlwaysShowProperty
    {
        get => _records.HasTriggeredAlwaysShowProperty;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasTriggeredAlwaysShowProperty = value;
            }
        }
    }

    public bool HasSetDefaultSceneQuality
    {
        get => _records.HasSetDefaultSceneQuality;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasSetDefaultSceneQuality = value;
            }
        }
    }

    public bool NotShowUserPropertiesPausedDialog
    {
        get => _records.NotShowUserPropertiesPausedDialog;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.NotShowUserPropertiesPausedDialog = value;
            }
        }
    }

    public bool HasSetWallpaperUseVisitor
    {
        get => _records.HasSetWallpaperUseVisitor;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasSetWallpaperUseVisitor = value;
            }
        }
    }

    /// <summary>
    /// NeverShowBaterryDialog below is a separate flag, so showing the dialog and opting out are
    /// stored independently.
    /// </summary>
    public bool HasShownBaterryDialog
    {
        get => _records.HasShownBaterryDialog;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownBaterryDialog = value;
            }
        }
    }

    public bool NeverShowBaterryDialog
    {
        get => _records.NeverShowBaterryDialog;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.NeverShowBaterryDialog = value;
            }
        }
    }

    public bool HasShownAutoStartDialogAfterAppOpen
    {
        get => _records.HasShownAutoStartDialogAfterAppOpen;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownAutoStartDialogAfterAppOpen = value;
            }
        }
    }

    public bool HasShownAutoStartDialogAfterWallpaperOpen
    {
        get => _records.HasShownAutoStartDialogAfterWallpaperOpen;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownAutoStartDialogAfterWallpaperOpen = value;
            }
        }
    }

    /// <summary>
    /// Stored as one opaque string; this class neither parses nor checks its format. The same
    /// applies to the privacy-tips string below.
    /// </summary>
    public string GameBindTipsNeverNotifyWallpaperIds
    {
        get => _records.GameBindTipsNeverNotifyWallpaperIds;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.GameBindTipsNeverNotifyWallpaperIds = value;
            }
        }
    }

    public string GamePrivacyTipsNeverNotifyWallpaperIds
    {
        get => _records.GamePrivacyTipsNeverNotifyWallpaperIds;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.GamePrivacyTipsNeverNotifyWallpaperIds = value;
            }
        }
    }

    public bool HasShownGameWallpaperVisitorLoginGuide
    {
        get => _records.HasShownGameWallpaperVisitorLoginGuide;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownGameWallpaperVisitorLoginGuide = value;
            }
        }
    }

    /// <summary>
    /// A comma-separated list of game ids. HasShownGameWallpaperLoginGuideForGame reads it and
    /// MarkShownGameWallpaperLoginGuideForGame appends to it.
    /// </summary>
    public string HasShownGameWallpaperLoginGuideGameIds
    {
        get => _records.HasShownGameWallpaperLoginGuideGameIds;
        set
        {
            using (_ = new GlobalFileMutex(filePath))
            {
                _records.HasShownGameWallpaperLoginGuideGameIds = value;
            }
        }
    }

    /// <summary>
    /// The getter is true when any id is stored. Assigning false clears the list, and assigning
    /// true has no effect, since ids are added only through
    /// MarkShownGameWallpaperLoginGuideForGame.
    /// </summary>
    public bool HasShownGameWallpaperLoginGuide
    {
        get => !string.IsNullOrEmpty(HasShownGameWallpaperLoginGuideGameIds);
        set
        {
            if (!value)
            {
                HasShownGameWallpaperLoginGuideGameIds = string.Empty;
            }
        }
    }

    /// <summary>
    /// An empty gameId or an empty list gives false. Otherwise the list is split on commas with
    /// empty entries dropped and compared ignoring case. Example: stored "a1,,B2" with gameId "b2"
    /// gives true.
    /// </summary>
    public bool HasShownGameWallpaperLoginGuideForGame(string gameId)
    {
        if (string.IsNullOrEmpty(gameId))
        {
            return false;
        }

        var idsText = HasShownGameWallpaperLoginGuideGameIds;
        if (string.IsNullOrEmpty(idsText))
        {
            return false;
        }

        return idsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
            .Any(id => string.Equals(id, gameId, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Example: with stored "A1", marking "a1" leaves it unchanged, while marking "c3" on "A1,,B2"
    /// writes "A1,B2,c3", because empty entries are dropped on rewrite.
    /// </summary>
    public void MarkShownGameWallpaperLoginGuideForGame(string gameId)
    {
        if (string.IsNullOrEmpty(gameId))
        {
            return;
        }

        using (_ = new GlobalFileMutex(filePath))
        {
            // This reads _records directly instead of the property getter, so the check and the write
            // use the same locked view.
            var idsText = _records.HasShownGameWallpaperLoginGuideGameIds;
            var ids = string.IsNullOrEmpty(idsText)
                ? new System.Collections.Generic.List<string>()
                : idsText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            if (!ids.Any(id => string.Equals(id, gameId, StringComparison.OrdinalIgnoreCase)))
            {
                ids.Add(gameId);
                _records.HasShownGameWallpaperLoginGuideGameIds = string.Join(",", ids);
            }
        }
    }

    /// <summary>
    /// Loading in the constructor means IsFirstOpenOfToday is valid as soon as an instance exists.
    /// </summary>
    public UserBehaviorProvider()
    {
        Refresh();
    }

    /// <summary>
    /// This does not update _isFirstOpenOfToday, which keeps the result from the last Refresh.
    /// Refresh parses this value with a format from KeyUtils, so the two formats must agree or
    /// parsing fails.
    /// </summary>
    public void UpdateLastOpenAppTime()
    {
        using (_ = new GlobalFileMutex(filePath))
        {
            _records.LastOpenAppTime = DateTimeUtils.GetDateTimeFormat();
        }
    }

    /// <summary>
    /// The mutex covers only building the records. The last-open time is read afterwards without
    /// the lock.
    /// </summary>
    public void Refresh()
    {
        using (_ = new GlobalFileMutex(filePath))
            _records = new ConfigurationBuilder<IBehaviorRecords>()
                .UseJsonFile(filePath)
                .Build();

        var time = _records.LastOpenAppTime;
        
        // No stored time, as on a first run, counts as the first open of the day.
        if (time.IsNullOrEmpty())
        {
            _isFirstOpenOfToday = true;
            return;
        }

        // Parsing starts from DateTime.Now, so an unparseable stored time is logged and then
        // compares today with today, giving false. Example: a stored time from yesterday gives
        // true, and one from earlier today gives false.
        DateTime now = DateTime.Now;
        try
        {
            now = DateTime.ParseExact(time!, KeyUtils.GetStaticStr(),
                System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            Log.Error(e, KeyUtils.GetStaticStr());
        }

        _isFirstOpenOfToday = !DateTimeUtils.IsSameDay(DateTime.Now, now);
    }

    /// <summary>
    /// Returns true when the id is in the id list of any resolution entry. Any exception, such as a
    /// missing value or malformed JSON, leaves the result false.
    /// </summary>
    public static bool ResolutionRecord(string id)
    {
        bool tmp = false;
        try
        {
            // OpenSubKey returns null for a missing key and opens the key read-only.
            using var key = Registry.CurrentUser.OpenSubKey(KeyUtils.GetStaticStr());
            var strValue = key?.GetValue(KeyUtils.GetStaticStr()).ToString()!;
            var resolutions = GetResolutionInfo(strValue);
            foreach (var resolution in resolutions)
            {
                if (resolution.ids.Contains(id))
                {
                    tmp = true;
                    break;
                }
            }
        }
        catch (Exception e)
        {
        }

        return tmp;
    }

    /// <summary>
    /// Returns the resolution of the first entry, in list order, whose ids contain the id. Because
    /// the fallback is applied in finally, prefer is returned both when nothing matches and when an
    /// exception was swallowed.
    /// </summary>
    public static string? ResolutionPreference(string id, string prefer)
    {
        string? tmp = null;

        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(KeyUtils.GetStaticStr());
            var strValue = key?.GetValue(KeyUtils.GetStaticStr())?.ToString()!;
            var resolutions = GetResolutionInfo(strValue);
            foreach (var resolution in resolutions)
            {
                if (resolution.ids.Contains(id))
                {
                    tmp = resolution.resolution;
                    break;
                }
            }
        }
        catch (Exception e)
        {
        }
        finally
        {
            // Example: entries [R1:{a}] with id "b" and prefer "R2" return "R2".
            tmp = tmp ?? prefer;
        }

        return tmp;
    }

    /// <summary>
    /// Moves the id to the entry whose resolution equals prefer, adding that entry if none exists,
    /// and removes the id from every entry with a different resolution. Example: [R1:{a}, R2:{b}]
    /// with id "a" and prefer "R2" becomes [R1:{}, R2:{b,a}]; entries left empty are kept.
    /// </summary>
    public static void UpdateResolutionPreference(string id, string prefer)
    {
        try
        {
            // CreateSubKey opens the key writable and creates it when it is absent, so the value
            // can be written back below.
            using var key = Registry.CurrentUser.CreateSubKey(KeyUtils.GetStaticStr());
            var strValue = key?.GetValue(KeyUtils.GetStaticStr())?.ToString();

            Log.Debug(KeyUtils.GetStaticStr(), strValue);

            var resolutions = GetResolutionInfo(strValue);
            var list = new List<string>();
            foreach (var resolution in resolutions)
            {
                list.Add(resolution.resolution);
            }

            if (!list.Contains(prefer))
            {
                // The new entry is appended at the end and gets the id in the loop that follows.
                resolutions.Add(new ResolutionInfo(prefer));
            }

            foreach (var resolution in resolutions)
            {
                if (resolution.resolution == prefer)
                {
                    if (!resolution.ids.Contains(id))
                        resolution.ids.Add(id);
                }
                else
                {
                    resolution.ids.Remove(id);
                }
            }

            // The whole list is serialized and replaces the previous registry value in one write.
            strValue = JsonConvert.SerializeObject(resolutions);

            Log.Debug(KeyUtils.GetStaticStr(), strValue);

            key?.SetValue(KeyUtils.GetStaticStr(), strValue);
        }
        catch (Exception e)
        {
            // Errors are logged and not rethrown, so callers get no signal that the preference was
            // not saved.
            Log.Error(KeyUtils.GetStaticStr(), e.ToString());
        }
    }

    /// <summary>
    /// Null or empty input is replaced by a default JSON text from KeyUtils before deserializing.
    /// Malformed JSON throws, and each caller catches that.
    /// </summary>
    private static List<ResolutionInfo> GetResolutionInfo(string data)
    {
        if (data.IsNullOrEmpty())
            data = KeyUtils.GetStaticStr();

        return JsonConvert.DeserializeObject<List<ResolutionInfo>>(data);
    }
}
