/*
 * Reads login, visitor and device identifiers from settings.json in the application's write
 * location. It binds that file to a Config.Net settings interface while holding a GlobalFileMutex
 * on the path. On refresh it fills a blank device id from the registry, then the MAC address, then
 * a new GUID. The getters read the current settings object, and TryRefresh swaps it only when a
 * token has changed.
 */
using Common.Extensions;
using Common.Helpers;
using Common.Interface;
using Common.Models;
using Common.UI.Utils;
using Config.Net;
using System.IO;

namespace Common.UI.Services;

public class UserTokenReaderImpl : IUserTokenReader
{
    ITokenInfoSettings _tokenInfoStore;
    string _visitorToken;

    string _deviceId;

    public UserTokenReaderImpl()
    {
        Refresh();
    }

    public void Refresh()
    {
        try
        {
            // The mutex is held until the method returns, which covers both the build and any
            // device id write.
            var path = Path.Combine(DirectoryHelper.WriteLocation(), "settings.json");
            using var fileMutex = new GlobalFileMutex(path);

            _tokenInfoStore = new ConfigurationBuilder<ITokenInfoSettings>().UseJsonFile(path).Build();
            // The fallback order is the stored value, then the registry, then the MAC address,
            // then a random GUID. Assigning DeviceId stores the result through the bound settings
            // object, so later runs reuse it.
            if (_tokenInfoStore.DeviceId.IsNullOrEmpty())
            {
                var deviceId = LauncherHelper.DeviceIdFromRegistry();
                if (deviceId.IsNullOrEmpty())
                {
                    // GetMacAddress is called twice, once to test for emptiness and once to take
                    // the value.
                    deviceId = NetworkHelper.Instance.GetMacAddress().IsNullOrEmpty() ? Guid.NewGuid().ToString() : NetworkHelper.Instance.GetMacAddress();
                }
                _tokenInfoStore.DeviceId = deviceId;
            }
        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, and the previous settings object, if any, stays in
            // use.
            Serilog.Log.Error(e, "刷新设备or用户ID出错,请将Temp/mt_guide_log目录压缩发给技术");
        }
    }

    public bool TryRefresh()
    {
        try
        {
            var path = Path.Combine(DirectoryHelper.WriteLocation(), "settings.json");
            using var fileMutex = new GlobalFileMutex(path);

            var tokenInfoStore = new ConfigurationBuilder<ITokenInfoSettings>().UseJsonFile(path).Build();
            // The new settings object is adopted only when Token or VisitorToken differs, and only
            // then does the method return true. A change limited to UserId or VisitorId leaves the
            // old object and returns false.
            if (tokenInfoStore.Token != _tokenInfoStore.Token || tokenInfoStore.VisitorToken != _tokenInfoStore.VisitorToken)
            {
                _tokenInfoStore = tokenInfoStore;
                if (_tokenInfoStore.DeviceId.IsNullOrEmpty())
                {
                    var deviceId = LauncherHelper.DeviceIdFromRegistry();
                    if (deviceId.IsNullOrEmpty())
                    {
                        deviceId = NetworkHelper.Instance.GetMacAddress().IsNullOrEmpty() ? Guid.NewGuid().ToString() : NetworkHelper.Instance.GetMacAddress();
                    }
                    _tokenInfoStore.DeviceId = deviceId;
                }
                return true;
            }
        }
        catch (Exception e)
        {
            Serilog.Log.Error(e, "刷新设备or用户ID出错,请将Temp/mt_guide_log目录压缩发给技术");
        }
        return false;
    }

    public void ClearVisitorInfo()
    {
        // Both visitor fields are cleared while the file mutex is held.
        using var fileMutex = new GlobalFileMutex(Path.Combine(DirectoryHelper.WriteLocation(), "settings.json"));
        _tokenInfoStore.VisitorId = string.Empty;
        _tokenInfoStore.VisitorToken = string.Empty;
    }

    public bool IsVisitor()
    {
        // Both the id and the token must be non-empty. A token without an id counts as not a
        // visitor.
        return !_tokenInfoStore.VisitorId.IsNullOrEmpty() && !_tokenInfoStore.VisitorToken.IsNullOrEmpty();
    }

    public bool IsLogin()
    {
        // Both the user id and the token must be non-empty to count as logged in.
        return !_tokenInfoStore.UserId.IsNullOrEmpty() && !_tokenInfoStore.Token.IsNullOrEmpty();
    }

    public string GetDeviceId()
    {
        return _tokenInfoStore.DeviceId;
    }

    public string GetVisitorId()
    {
        return _tokenInfoStore.VisitorId;
    }

    public string GetUserId()
    {
        return _tokenInfoStore.UserId;
    }
    
    public string GetToken()
    {
        return _tokenInfoStore.Token;
    }

    public string GetUUOnceToken()
    {
        return _tokenInfoStore.UUOnceToken;
    }

    public string GetVisitorToken()
    {
        // An empty visitor token triggers one full reload, which picks up a value written to the
        // file meanwhile. The result can still be empty.
        if (_tokenInfoStore.VisitorToken.IsNullOrEmpty())
        {
            Refresh();
        }
        return _tokenInfoStore.VisitorToken;
    }

    public TokenInfoResp GetTokenInfo()
    {
        // Null string fields become empty strings. RegisterTime, IsNew and Debug are passed
        // through unchanged.
        return new TokenInfoResp(
            _tokenInfoStore.UserId ?? string.Empty,
            _tokenInfoStore.Token ?? string.Empty,
            _tokenInfoStore.Encrypt ?? string.Empty,
            _tokenInfoStore.RegisterTime,
            _tokenInfoStore.Phone ?? string.Empty,
            _tokenInfoStore.IsNew,
            _tokenInfoStore.Debug
            );
    }

    public VisitorInfoResp GetVisitorInfo()
    {
        return new VisitorInfoResp(
            _tokenInfoStore.VisitorId ?? string.Empty,
            _tokenInfoStore.VisitorToken ?? string.Empty
            );
    }
}
