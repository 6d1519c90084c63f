using ElbeLix.Net;
using Microsoft.Win32;
using Serilog;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Task = System.Threading.Tasks.Task;

namespace ElbeLix.Services.GameLogin;

/// <summary>
/// Steam 活跃进程打开工具类
/// </summary>
public static class GamePrivacyLauncher
{
    /// <summary>
    /// Steam URI 协议名称
    /// </summary>
    private const string Protocol = "steam";

    /// <summary>
    /// Steam 协议打开命令的注册表子路径
    /// </summary>
    private const string SteamCommandSubKey = @"steam\shell\open\command";

    /// <summary>
    /// Steam 活跃进程 Registry 子路径
    /// </summary>
    private const string SteamActiveProcessSubKey = @"SOFTWARE\Valve\Steam\ActiveProcess";

    /// <summary>
    /// Steam Registry 子路径
    /// </summary>
    private const string SteamSubKey = @"SOFTWARE\Valve\Steam";

    /// <summary>
    /// PUBG SteamID
    /// </summary>
    private const string PubGSteamID = "578080";

    /// <summary>
    /// 上报设置事件、打开教程页面，等待 1s 后通过 Steam 打开游戏隐私设置页
    /// </summary>
    /// <param name="gameId"></param>
    /// <param name="profileSettingUrl"></param>
    /// <param name="tutorialUrl"></param>
    /// <returns></returns>
    public static async Task OpenPrivacySettings(string gameId, string profileSettingUrl, string tutorialUrl)
    {
        // Discarding the task lets the tutorial and game open without waiting on the network. The
        // private overload catches its own exceptions, so this task does not fault.
        _ = OpenPrivacySettings(gameId);

        OpenTutorial(tutorialUrl);

        // The game step runs after this pause whether or not the tutorial opened.
        await Task.Delay(1000);

        OpenGame(gameId, profileSettingUrl);
    }

    /// <summary>
    /// 上报游戏隐私设置事件
    /// </summary>
    /// <param name="appid"></param>
    private static async Task OpenPrivacySettings(string appid)
    {
        try
        {
            var client = App.GetService<EngineClient>();

            // A null client or a null response counts as failure and is logged with a null
            // ErrCode.
            var response = client is null
                ? null
                : await client.PostGameProfileSettingEventAsync(appid);

            if (response is null || !response.IsSuccess)
            {
                Serilog.Log.Warning("PostGameProfileSettingEvent fail:{AppId}, ErrCode:{ErrCode}", appid, response?.ErrCode);
            }
        }
        catch (Exception e)
        {
            Serilog.Log.Warning(e, "OpenPrivacySettings fail:{AppId}", appid);
        }
    }

    /// <summary>
    /// 打开个人资料设置页：游戏正在运行时使用协议拉起，否则走备用方案
    /// </summary>
    /// <param name="appId"></param>
    /// <param name="profileSettingUrl"></param>
    private static void OpenGame(string appId, string profileSettingUrl)
    {
        // 优化1：仅当Steam协议已注册且游戏运行时使用协议拉起（无弹窗）
        if (string.Equals(appId, PubGSteamID, StringComparison.OrdinalIgnoreCase)
            && ProtocolIsRegistered()
            && IsSteamGameRunning(profileSettingUrl))
        {

            var uri = $"{Protocol}://run/{profileSettingUrl}";

            Log.Information("Protocol:{Uri}", uri);

            try
            {
                var process = Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });

                // A null from Process.Start is treated like an exception: the method logs it and
                // falls through to OpenSteam.
                if (process is not null)
                {
                    Log.Information("Open the game using the protocol");

                    return;
                }

                Log.Warning("Protocol launch failed, switching to old scheme");
            }
            catch (Exception e)
            {
                Log.Warning(e, "Protocol launch exception, switching to old scheme");
            }
        }
        // 优化2：旧方案直接打开地址
        OpenSteam(profileSettingUrl);
    }

    #region 尝试使用协议拉起游戏

    /// <summary>
    /// 核心：多重校验活跃游戏ID与地址中的游戏ID匹配
    /// </summary>
    /// <param name="profileSettingUrl">包含目标游戏ID的地址</param>
    /// <returns>true=活跃游戏匹配或无法解析目标ID，false=不匹配或无活跃游戏</returns>
    private static bool IsSteamGameRunning(string profileSettingUrl)
    {
        var targetAppId = ExtractAppId(profileSettingUrl);
        // An unparsable URL counts as running, so the protocol launch is still attempted.
        if (targetAppId == 0)
        {
            Log.Information("未能从地址中解析目标游戏ID");
            return true;
        }

        // 1. 优先从Registry获取（最快）
        var activeId = GetSteamActiveProcess();
        // The parsed ID is a long and ActiveApp is a uint, so only the low 32 bits of the parsed
        // ID are compared. An ActiveApp of 0, or any read failure, falls through to the file
        // check.
        if (activeId > 0)
        {
            var targetId = (uint)(targetAppId & 0xFFFFFFFF);
            var isMatch = activeId == targetId;
            Log.Information("活跃游戏ID:{ActiveId}，目标ID：{AppId}，匹配结果：{IsMatch}", activeId, targetId, isMatch);
            return isMatch;
        }

        // 2. Registry读取失败/无活跃游戏→文件兜底
        var fileActiveId = GetActiveGameIdFromVdf();
        if (fileActiveId > 0)
        {
            // Here the full long values are compared, without masking.
            var isMatch = fileActiveId == targetAppId;
            Log.Information("备用方案：活跃游戏ID:{ActiveId}，目标ID：{AppId}，匹配结果：{IsMatch}", fileActiveId, targetAppId, isMatch);
            return isMatch;
        }

        // 3. 无活跃游戏→返回false
        Log.Information("无活跃游戏");
        // Both sources gave 0, so OpenGame skips the protocol path.
        return false;
    }

    /// <summary>
    /// 从地址中解析游戏ID
    /// </summary>
    /// <param name="url"></param>
    /// <returns>游戏ID（解析失败返回0）</returns>
    private static long ExtractAppId(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return 0;
        }

        try
        {
            // Takes the first run of digits anywhere in the URL: for example, 578080 from
            // "x/578080/y", but 7 from "a/7/578080". A run too long for a long fails TryParse and
            // yields 0.
            var match = Regex.Match(url, @"(\d+)", RegexOptions.IgnoreCase);

            if (match.Success && long.TryParse(match.Groups[1].Value, out var appId))
            {
                return appId;
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "解析游戏ID失败:{Url}", url);
        }

        return 0;
    }

    /// <summary>
    /// 从注册表读取ActiveProcess下的ActiveApp
    /// </summary>
    /// <returns></returns>
    private static uint GetSteamActiveProcess()
    {
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(SteamActiveProcessSubKey);

            if (key is null)
            {
                return 0;
            }

            var value = key.GetValue("ActiveApp");

            if (value is null)
            {
                return 0;
            }

            // Convert.ToUInt32 accepts the int of a REG_DWORD. A negative value makes it throw,
            // and the catch turns that into 0.
            return Convert.ToUInt32(value);
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "读取Steam活跃进程注册表失败");
            return 0;
        }
    }

    /// <summary>
    /// 通过 steamapps/libraryfolders.vdf 获取活跃游戏AppID
    /// </summary>
    /// <returns></returns>
    private static long GetActiveGameIdFromVdf()
    {
        try
        {
            // 1. 获取Steam安装路径（从注册表）
            var steamPath = GetSteamInstallPath();

            if (string.IsNullOrEmpty(steamPath))
            {
                return 0;
            }

            // 2. 读取 steamapps/libraryfolders.vdf
            var vdfPath = Path.Combine(steamPath, "steamapps", "libraryfolders.vdf");

            if (!File.Exists(vdfPath))
            {
                Log.Warning("不存在 AppInfo:{VdfPath}", vdfPath);
                return 0;
            }

            // A read failure on the file is caught below and yields 0.
            return FindAppIDFromVdfText(File.ReadAllText(vdfPath));
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "GetActiveGameIdFromVdf failed");
            return 0;
        }
    }

    /// <summary>
    /// 在 VDF 文本中查找活跃游戏AppID
    /// </summary>
    /// <param name="vdfContent"></param>
    /// <returns></returns>
    private static long FindAppIDFromVdfText(string vdfContent)
    {
        // 正则目标：匹配 "数字" 开头的块及其内部内容，且跨行
        var pattern = @"""(\d+)""[^{]*{([^}]*)\}";
        // Each match is a quoted numeric key followed by text up to the first closing brace. The
        // key is returned for the first match whose block holds an appid entry equal to
        // PubGSteamID. For example, "1" { "appid" "578080" } returns 1.
        var regex = new Regex(pattern, RegexOptions.Singleline);

        // 遍历匹配所有片段，筛选AppID匹配项
        foreach (Match match in regex.Matches(vdfContent))
        {
            var appIDKey = match.Groups[1].Value; // 片段名称
            var innerBlock = match.Groups[2].Value; // 片段内部内容

            // 匹配片段内的AppID
            var appIdMatch = Regex.Match(innerBlock, @"""appid""\s+""(\d+)""");

            if (appIdMatch.Success && appIdMatch.Groups[1].Value == PubGSteamID /* AppID匹配 */
                                   && long.TryParse(appIDKey, out var activeAppId))
            {
                Log.Information("在 或 找到活跃游戏AppID：{ActiveAppId}", activeAppId);

                return activeAppId;
            }
        }

        Log.Information("未在 libraryfolders.vdf 中找到匹配的活跃游戏");

        return 0;
    }

    /// <summary>
    /// 从注册表中获取Steam路径
    /// </summary>
    /// <returns>Steam安装路径（Key不存在返回null）</returns>
    private static string? GetSteamInstallPath()
    {
        try
        {
            using var key = Registry.CurrentUser.OpenSubKey(SteamSubKey);

            // The as-string cast gives null for a missing key, a missing value or a non-string
            // value.
            return key?.GetValue("SteamPath") as string;
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "Registry读取Steam路径失败");
            return null;
        }
    }

    #endregion

    /// <summary>
    /// 备用方案：直接打开地址
    /// </summary>
    private static void OpenSteam(string gameId)
    {
        // OpenGame passes profileSettingUrl here, and it is shell-opened as is, so the default
        // handler for its scheme runs.
        if (string.IsNullOrEmpty(gameId))
        {
            Log.Warning("gameProtocol is null");
            return;
        }
        try
        {
            Process.Start(new ProcessStartInfo(gameId) { UseShellExecute = true });

            Log.Information("Open the API. Protocol:{Uri}", gameId);
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to open steam, Protocol:{Uri}", gameId);
        }
    }

    /// <summary>
    /// 打开教程页面
    /// </summary>
    /// <param name="url"></param>
    private static void OpenTutorial(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            Log.Information("The teaching url is null");
            return;
        }

        try
        {
            // UseShellExecute makes the shell hand the URL to its default handler instead of
            // running it as a file name.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });

            Log.Information("Open the teaching website. Protocol:{Uv}", url);
        }
        catch (Exception e)
        {
            Log.Warning(e, "Failed to start the browser for teaching");
        }
    }

    private static bool ProtocolIsRegistered()
    {
        try
        {
            using var k = Registry.ClassesRoot.OpenSubKey(SteamCommandSubKey);

            // Only the key's existence is checked, not the command it contains.
            var exists = k != null;

            Log.Information("Whether the Steam protocol is registered:  {IsExists}", exists);

            return exists;
        }
        catch (Exception e)
        {
            Log.Warning(e, "Registry query failed and Steam protocol registration could not be confirmed");
            return false;
        }
    }
}
