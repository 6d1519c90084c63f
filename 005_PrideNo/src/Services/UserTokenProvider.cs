using System;
using System.IO;
using Common.Helpers;
using Common.Interface;
using Common.UI.Services;
using Config.Net;

namespace PrideNo.Services;

/// <summary>
/// The UI process's token store: reads like UserTokenReaderImpl (settings.json in the write location)
/// and also writes the login and visitor tokens there. Each write opens the store under the file's
/// GlobalFileMutex, sets the fields, and reloads the reader.
/// </summary>
public class UserTokenProvider : UserTokenReaderImpl, IUserTokenReader
{
    private static string SettingsPath => Path.Combine(DirectoryHelper.WriteLocation(), "settings.json");

    public string UserId
    {
        get => GetUserId();
        set => Write(s => s.UserId = value);
    }

    public string Token
    {
        get => GetToken();
        set => Write(s => s.Token = value);
    }

    public string UUOnceToken
    {
        get => GetUUOnceToken();
        set => Write(s => s.UUOnceToken = value);
    }

    public void UpdateVisitorInfo(string visitorId, string token)
    {
        Write(s =>
        {
            s.VisitorId = visitorId;
            s.VisitorToken = token;
        });
    }

    public void UpdateBatch(string userId, string token, string encrypt, long registerTime, string phone, bool isNew, bool debug)
    {
        Write(s =>
        {
            s.UserId = userId;
            s.Token = token;
            s.Encrypt = encrypt;
            s.RegisterTime = registerTime;
            s.Phone = phone;
            s.IsNew = isNew;
            s.Debug = debug;
        });
    }

    private void Write(Action<ITokenInfoSettings> write)
    {
        var path = SettingsPath;
        using (new GlobalFileMutex(path))
        {
            write(new ConfigurationBuilder<ITokenInfoSettings>().UseJsonFile(path).Build());
        }
        Refresh();
    }
}
