/*
 * Reads the user's profile and order figures from a JSON file in the config write location,
 * through a Config.Net proxy built on IUserInfoSettings. The constructor builds the proxy, and
 * each Refresh builds it again. While no proxy has been built, every getter falls back to null,
 * false, zero or default(DateTime).
 */
using Common.Helpers;
using Common.Interface;
using Common.Models;
using Config.Net;
using Serilog;

namespace Common.Services;

public class UserInfoReaderImpl : IUserInfoReader
{
    /// <summary>
    /// Stays null if Refresh failed, in which case the getters give the values of an empty user
    /// file and GetMeUserInfo gives null.
    /// </summary>
    private IUserInfoSettings _userInfoResult;

    public string GetPhoneNumber()
    {
        return _userInfoResult?.PhoneNumber;
    }

    public bool IsVip()
    {
        return _userInfoResult?.IsVip ?? false;
    }

    public DateTime GetFirstOrderTime()
    {
        return _userInfoResult?.FirstOrderTime ?? default;
    }

    public DateTime GetLastOrderTime()
    {
        return _userInfoResult?.LastOrderTime ?? default;
    }

    public int CumulativePayment()
    {
        return _userInfoResult?.CumulativePayment ?? 0;
    }

    public int CumulativeOrder()
    {
        return _userInfoResult?.CumulativeOrder ?? 0;
    }

    public bool IsCreator()
    {
        return _userInfoResult?.VerifiedAuthor ?? false;
    }

    public MeUserInfoResp GetMeUserInfo()
    {
        if (_userInfoResult == null)
        {
            return null!;
        }

        // Builds a new response object on each call from seven values read through the proxy.
        var data = new MeUserInfoResp
        {
            Nickname = _userInfoResult.Nickname,
            Avatar = _userInfoResult.Avatar,
            Intro = _userInfoResult.Intro,
            VerifiedAuthor = _userInfoResult.VerifiedAuthor,
            VerifyStatus = _userInfoResult.VerifyStatus,
            Wallpapers = _userInfoResult.Wallpapers,
            WallpapersDisplay = _userInfoResult.WallpapersDisplay
        };
        return data;
    }

    public UserInfoReaderImpl()
    {
        Refresh();
    }

    public void Refresh()
    {
        try
        {
            // A failed build is logged and leaves the previous proxy in place, which is still null
            // if the first build failed.
            var path = Path.Combine(DirectoryHelper.WriteLocation(WriteLocationType.Config), C.UserInfoJson);
            using (new GlobalFileMutex(path))
            {
                _userInfoResult = new ConfigurationBuilder<IUserInfoSettings>()
                    .UseJsonFile(path)
                    .Build();
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "ReadPluginInformationReader error");
        }
    }
}
