/*
 * Routes login checks through the login state of UserViewModel, running the caller's callbacks or
 * opening the MainWindow login dialog when no user is logged in. Every dialog request goes through
 * ShowLoginDialogSafeAsync, whose semaphore lets only one dialog open at a time. LoginByUUToken
 * turns launch arguments into a saved token, or, for an unregistered account, into state kept on
 * UserLoginViewModel and the token provider.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Interface;
using Common.Models;
using Common.UI.Utils;
using PrideNo.Gui.ViewModels;
using PrideNo.Gui.Views;
using PrideNo.Net;
using PrideNo.Services;
using PrideNo.Utils;
using Serilog;

namespace PrideNo.Helpers;

public static class LoginHelper
{
    public static void CheckLogin(Action? login = null, Action? notLogin = null)
    {
        if (IsLogin())
        {
            login?.Invoke();
        }
        else
        {
            notLogin?.Invoke();
        }
    }

    /// <summary>
    /// The check and the callbacks run inside the UI-thread delegate, so this method returns before
    /// any dialog closes and reports no result to its caller.
    /// </summary>
    public static async void CheckAndTriggerLogin(Action? login = null, Action? notLogin = null)
    {
        ThreadPoolUtils.RunInUiThread(async () =>
        {
            if (IsLogin())
            {
                login?.Invoke();
            }
            else
            {
                notLogin?.Invoke();
                // The dialog opens only after notLogin has run, so that callback acts while the
                // user is still logged out.
                await ShowLoginDialogSafeAsync(LangExtensions.l0());
            }
        });
    }

    public static async Task<bool> CheckAndTriggerLoginAsync(string tipsText = "")
    {
        if (IsLogin()) return true;
        // Visitors keep the tipsText the caller passed; all other logged-out users get the text
        // from l0 instead.
        if (!IsVisitor()) tipsText = LangExtensions.l0();
        // UI 没有准备好之前，app 无法获取 MainWindow
        await App.GetService<MainWindow>().UiReady();
        return await ShowLoginDialogSafeAsync(tipsText);
    }

    // 防止被触发多次
    private static SemaphoreSlim _dialogSemaphore = new(1, 1);

    private static async Task<bool> ShowLoginDialogSafeAsync(string tipsText = "")
    {
        // A second request made while a dialog holds the semaphore returns false at once instead
        // of queuing, so its caller sees "not logged in".
        if (_dialogSemaphore.CurrentCount <= 0) return false;
        try
        {
            await _dialogSemaphore.WaitAsync();
            return await App.GetService<MainWindow>().ShowLoginDialogAsync(tipsText);
        }
        catch (Exception ex)
        {
            Log.Error(ex, LangExtensions.abT());
        }
        finally
        {
            _dialogSemaphore.Release();
        }
        // Reached only when showing the dialog threw an exception.
        return false;
    }

    public static async Task<bool> CheckAndTriggerVisitorLoginAsync()
    {
        if (App.GetService<UserViewModel>().HasVisitorInfo) return true;
        // The result is true only if this command leaves visitor info set; if the fetch fails, the
        // result is false.
        await App.GetService<UserViewModel>().GetVisitorInfoCommand.TryExecuteAsync();
        return App.GetService<UserViewModel>().HasVisitorInfo;
    }

    public static async Task<bool> LoginByUUToken(UULaunchArgs? args)
    {
        if (args == null) return false;
        var resp = await App.GetService<EngineClient>().LoginByUUToken(args.UUToken, args.Source);
        if (!resp.IsSuccess) return false;
        // An unregistered account is not logged in. Its phone number and once-token are stored on
        // UserLoginViewModel and UserTokenProvider, and false is returned.
        if (!resp.Data.IsRegistered)
        {
            //  未注册用户, update login token
            App.GetService<UserLoginViewModel>().UuLaunch = true;
            App.GetService<UserLoginViewModel>().UuPhone = resp.Data.Phone;
            App.GetService<UserLoginViewModel>().DisplayUUPhone =
                resp.Data.Phone?.ConfusePhoneNumber() ?? LangExtensions.e();
            App.GetService<IUserTokenReader, UserTokenProvider>().UUOnceToken = resp.Data.OnceToken;
            return false;
        }

        // If a user is already logged in, the token from this response is not saved, but the
        // result is still true.
        if (!IsLogin())
        {
            App.GetService<UserLoginViewModel>().AddHistoryPhone(resp.Data.Phone);
            // 登录
            await App.GetService<UserViewModel>().SaveTokenInfoCommand.TryExecuteAsync(resp.Data.ConvertToTokenInfoResp());
        }
        return true;
    }

    public static bool IsUnlogin() => App.GetService<UserViewModel>().IsUnlogin;

    public static bool IsVisitor() => App.GetService<UserViewModel>().IsVisitor;

    public static bool IsLogin() => App.GetService<UserViewModel>().IsLogin;

    public static string? getUserId() => App.GetService<UserViewModel>().TokenInfo?.UserId;

    public static string? getLoginToken() => App.GetService<UserViewModel>().TokenInfo?.Token;

    public static void Logout() => App.GetService<UserViewModel>().Logout();

    /// <summary>
    /// The scene WallpaperDetailViewModel.Infoflow sends with GetWallpaper. Its value is not in the code:
    /// empty, so the request carries no scene (the same URL as GetWallpaper(id)).
    /// </summary>
    public static string GetCookieStr() => string.Empty;
}
