using Common.Interface;
using FCountWrapper;
using SensorsData.Analytics;
using Serilog;
using System.Net.NetworkInformation;

namespace Common.Services;

/// <summary>
/// Analytics reporter shared by the client processes. Events go through the Sensors Analytics SDK
/// with the common properties attached; app launches are also counted by the FCount library
/// through FCountClient. Both keep their records in the data directory.
/// </summary>
public class SensorsReporter
{
    public const string WALLPAPER_RECORD_NAME = nameof(WALLPAPER_RECORD_NAME);

    public static class Event
    {
        public const string EvResultsExposeItem = nameof(EvResultsExposeItem);
        public const string EvResultsClickItem = nameof(EvResultsClickItem);
    }

    public static class Prop
    {
        public const string WallpaperCategories = nameof(WallpaperCategories);
        public const string WallpaperHotScore = nameof(WallpaperHotScore);
        public const string WallpaperPosition = nameof(WallpaperPosition);
    }

    public static class Value
    {
        public const string CategorySeparator = ",";
    }

    private readonly IUserTokenReader _userTokenReader;
    private readonly string _dataDir;
    private readonly SensorsAnalytics _sensors;
    private readonly FCountClient _fcount = new FCountClient();
    private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
    private readonly TaskCompletionSource _propertiesReady = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

    /// <summary>Raised once the common properties are collected.</summary>
    public event EventHandler PropertiesUpdated;

    /// <summary>Raised with the common properties when the FCount library cannot be initialised.</summary>
    public event EventHandler<Dictionary<string, object>> FCountInitFailed;

    public SensorsReporter(IUserTokenReader userTokenReader, string dataDir = null)
    {
        _userTokenReader = userTokenReader;
        _dataDir = dataDir ?? Path.Combine(Constants.CommonPaths.AppDataDir, "sensors");
        _sensors = new SensorsAnalytics(new LoggingConsumer(_dataDir, "sensors"));
        Task.Run(LoadProperties);
    }

    private void LoadProperties()
    {
        lock (_properties)
        {
            _properties["$os"] = "Windows";
            _properties["$os_version"] = Environment.OSVersion.VersionString;
            _properties["$app_version"] = AppVersion();
        }
        _propertiesReady.TrySetResult();
        PropertiesUpdated?.Invoke(this, EventArgs.Empty);
    }

    private static string AppVersion()
    {
        return System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
    }

    public Task WaitPropertiesReadyAsync()
    {
        return _propertiesReady.Task;
    }

    public Dictionary<string, object> AllProperties()
    {
        lock (_properties)
        {
            return new Dictionary<string, object>(_properties);
        }
    }

    public void Track(string eventName)
    {
        Track(eventName, (Dictionary<string, object>)null);
    }

    public void Track(string eventName, string key, object value)
    {
        Track(eventName, new Dictionary<string, object> { { key, value } });
    }

    /// <summary>
    /// The event's own properties win over the common ones of the same name.
    /// </summary>
    public void Track(string eventName, Dictionary<string, object> properties)
    {
        var all = AllProperties();
        if (properties != null)
        {
            foreach (var pair in properties)
            {
                all[pair.Key] = pair.Value;
            }
        }
        _sensors.Track(DistinctId(), eventName, all);
    }

    /// <summary>
    /// Initialises FCount on first use and counts the launch there.
    /// </summary>
    public void TrackAppLaunch()
    {
        if (EnsureFCount())
        {
            _fcount.LogLaunchAppEvent();
        }
    }

    /// <summary>
    /// Called when the user or the user's info changes: a logged-in user gets the profile set (and
    /// FCount is retried if it is not initialised yet); otherwise FCount ends the user's session.
    /// </summary>
    public void UpdateUserProfileSet()
    {
        if (_userTokenReader.IsLogin())
        {
            _sensors.ProfileSet(_userTokenReader.GetUserId(), AllProperties());
            EnsureFCount();
        }
        else
        {
            _fcount.UserLogout();
        }
    }

    /// <summary>
    /// Events of a logged-in user go under the user id, others under the device id.
    /// </summary>
    private string DistinctId()
    {
        return _userTokenReader.IsLogin() ? _userTokenReader.GetUserId() : _userTokenReader.GetDeviceId();
    }

    /// <summary>
    /// Events recorded while offline are flushed once the network is back.
    /// </summary>
    public void OnNetworkStatusChanged()
    {
        if (NetworkInterface.GetIsNetworkAvailable())
        {
            Flush();
        }
    }

    public void Flush()
    {
        try
        {
            _sensors.Flush();
            _fcount.Flush();
        }
        catch (Exception e)
        {
            Log.Warning(e, "Flush failed");
        }
    }

    /// <summary>
    /// Last report before exit: flushes both back ends and, with cleanDatas, releases FCount,
    /// which flushes it once more and ignores later calls.
    /// </summary>
    public void TrackBlock(bool cleanDatas = false)
    {
        Flush();
        if (cleanDatas)
        {
            _fcount.Dispose();
        }
    }

    private bool EnsureFCount()
    {
        if (_fcount.IsInitialized)
        {
            return true;
        }
        if (_fcount.Initialize(Path.Combine(_dataDir, "fcount"), OnFCountLog))
        {
            return true;
        }
        Log.Warning("FCount init failed");
        FCountInitFailed?.Invoke(this, AllProperties());
        return false;
    }

    private static void OnFCountLog(int level, string message)
    {
        Log.Debug("[fcount:{Level}] {Message}", level, message);
    }
}
