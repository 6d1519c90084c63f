using System.Net.NetworkInformation;
using Common.Extensions;
using Common.Net;
using ElbeLix.Net;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// The server's logic settings (group → key → value) as last synced from the server, held in
/// memory; the Get methods answer their default until a sync brought the key.
/// </summary>
public class LogicSettingService
{
    private readonly Dictionary<string, Dictionary<string, string>> _settings = new();

    /// <summary>
    /// Fetches the given groups and replaces each returned group's values; groups the server does
    /// not return keep theirs. False when the request failed, and nothing changes then.
    /// </summary>
    public async Task<bool> SyncGroups(params string[] groups)
    {
        var response = await App.GetService<EngineClient>().GetCustomizeSettings(groups);
        if (!response.IsSuccess || response.Data == null)
        {
            Log.Warning("Logic settings sync failed for groups: {Groups}, {Code} {Msg}", (object)groups, response.ErrCode, response.ErrMsg);
            return false;
        }

        lock (_settings)
        {
            foreach (var group in groups)
            {
                var entries = response.Data.GetValueOrDefault(group);
                if (entries == null)
                {
                    continue;
                }
                _settings[group] = new Dictionary<string, string>(entries);
            }
        }
        Log.Information("Logic settings synced: {Groups}", (object)groups);
        return true;
    }

    /// <summary>
    /// Whether the network is up and the server answers; the system flag alone can be stale.
    /// </summary>
    public async Task<bool> CheckNetworkAvailable()
    {
        if (!NetworkInterface.GetIsNetworkAvailable())
        {
            return false;
        }
        var response = await App.GetService<EngineClient>().GetCustomizeSettings();
        return response.ErrCode != ApiErrors.CODE_NETWORK_ERROR;
    }

    public int GetInt(string group, string key, int def = 0) => Get(group, key)?.SafeInt(def) ?? def;

    public string GetString(string group, string key, string def = null) => Get(group, key) ?? def;

    public bool GetBool(string group, string key, bool def = false) => Get(group, key)?.SafeBool(def) ?? def;

    private string? Get(string group, string key)
    {
        lock (_settings)
        {
            return _settings.GetValueOrDefault(group)?.GetValueOrDefault(key);
        }
    }
}
