/*
 * Keeps the app's account state for the UI: it sets three flags (not logged in, visitor, logged
 * in) from locally stored credentials and holds profile fields that views bind to. The constructor
 * resets everything to defaults, then reloads the token and the profile from the local providers.
 * The network commands call EngineClient, write successful results into the local providers first,
 * and then reread from them, so the providers hold the state and the view-model fields are copies.
 * Changes are announced as EventBusService events across processes; logging in starts the push
 * connection and logging out cancels it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.WinUI.Animations;
using Common.Extensions;
using Common.Interface;
using Common.Models;
using Common.Net;
using Common.Utils;
using CommunityToolkit.Mvvm.ComponentModel;
using Common.UI.Events;
using Common.UI.Utils;
using PrideNo.Events;
using PrideNo.Gui.Views;
using PrideNo.Net;
using PrideNo.Services;
using Microsoft.Extensions.Hosting;
using Microsoft.UI.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using SQLite;
using PrideNo.Net.Push;
using Path = System.IO.Path;
using static PrideNo.Net.Constants;
using static PrideNo.Gui.ViewModels.LangNames;

namespace PrideNo.Gui.ViewModels;

[ObservableObject]
public partial class UserViewModel
{
    // 是否未登录
    [ObservableProperty]
    private bool _isUnlogin = false;

    // 是否访客
    [ObservableProperty]
    private bool _isVisitor = false;

    // 是否登录用户
    [ObservableProperty]
    private bool _isLogin = false;
    
    // 用户ID
    [ObservableProperty]
    private string? _userId;
    
    // 用户昵称
    [ObservableProperty]
    private string? _nickname;
    
    // 用户显示名称
    [ObservableProperty]
    private string _displayName;
    
    // 用户头像 
    [ObservableProperty]
    private string _avatar;
    
    // 是否红V作者
    [ObservableProperty]
    private bool _verified = false;
    
    // 认证状态
    [ObservableProperty]
    private string? _verifyStatus;
    
    // 个人简介
    [ObservableProperty]
    private string? _intro;
    
    // 壁纸数量
    [ObservableProperty]
    private int _wallpapers = 0;
    
    // 壁纸数量(可选的显示)
    [ObservableProperty]
    private string? _wallpapersDisplay;

    /// <summary>
    /// Visitor credentials count only when both the visitor id and the token are non-empty; an
    /// object missing either counts as no visitor.
    /// </summary>
    public bool HasVisitorInfo => _visitor is not null && !_visitor.VisitorId.IsNullOrEmpty() && !_visitor.Token.IsNullOrEmpty();

    /// <summary>
    /// Login counts only when both the user id and the token are non-empty.
    /// </summary>
    public bool HasLoginInfo => _tokenInfo is not null && !_tokenInfo.UserId.IsNullOrEmpty() && !_tokenInfo.Token.IsNullOrEmpty();
    
    private VisitorInfoResp? _visitor;
    public VisitorInfoResp? VisitorInfo => _visitor;
    
    /// <summary>
    /// Set after a successful visitor login; nothing in this class resets it, so it reports whether
    /// such a login happened during this instance's life.
    /// </summary>
    private bool _visitorChanged = false;
    public bool VisitorInfoChanged => _visitorChanged;

    private VisitorSettingResp? _visitorSetting;
    public VisitorSettingResp? VisitorSetting => _visitorSetting;

    private TokenInfoResp? _tokenInfo;
    public TokenInfoResp? TokenInfo => _tokenInfo;

    private MeUserInfoResp? _userInfo;
    public MeUserInfoResp? UserInfo => _userInfo;

    /// <summary>
    /// Order matters: InitUserInfoFromLocal reads IsLogin, which InitTokenInfoFromLocal sets, so
    /// the profile must load after the token.
    /// </summary>
    public UserViewModel()
    {
        InitUserInfoToDefault();  // 默认值
        InitTokenInfoFromLocal(); // 本地Token信息
        InitUserInfoFromLocal();  // 本地用户信息
    }

     // 初始化用户信息为默认值
    private void InitUserInfoToDefault()
    {
        // 登录信息
        IsUnlogin = false;
        IsLogin = false;
        IsVisitor = false;
        
        // 用户信息
        UserId = null;
        // Avatar and display name fall back to constants instead of null, so bound views have
        // something to show before a profile loads.
        Avatar = Constants.DEFAULT_AVATAR;
        Nickname = null;
        DisplayName = Constants.DEFAULT_DISPLAY_NAME;
        Verified = false;
        VerifyStatus = null;
        Intro = null;
        Wallpapers = 0;
        WallpapersDisplay = null;
    }

    // 拉取Token信息
    private void InitTokenInfoFromLocal()
    {
        _tokenInfo = App.GetService<IUserTokenReader, UserTokenProvider>().GetTokenInfo(); // 从本地获取Token信息
        UserId = _tokenInfo.UserId;
        // Login wins over visitor, so at most one flag is true. Example: visitor and login
        // credentials both present gives IsLogin true, IsVisitor false, IsUnlogin false. At
        // construction _visitor is still null, so without a login IsUnlogin is true until
        // RefreshVisitorInfo runs.
        IsLogin = HasLoginInfo;
        IsVisitor = HasVisitorInfo && !HasLoginInfo; // 游客需要有Token
        IsUnlogin = !HasVisitorInfo && !HasLoginInfo; // 未登录需要没有Token和Visitor
    }

    // 从本地插件缓存拉取用户信息
    public void RefreshVisitorInfo(bool update = true, bool force = false)
    {   
        // Reloads the visitor credentials and recomputes IsVisitor and IsUnlogin; IsLogin is left
        // as it was.
        _visitor = App.GetService<IUserTokenReader, UserTokenProvider>().GetVisitorInfo();
        IsVisitor = HasVisitorInfo && !HasLoginInfo;
        IsUnlogin = !HasVisitorInfo && !HasLoginInfo;
        // Starts a visitor login without awaiting it when not currently a visitor and update is
        // allowed, or whenever force is set. A logged-in user with update true is not a visitor,
        // so the request still starts.
        if((!IsVisitor && update) || force)
            GetVisitorInfoCommand.TryExecuteAsync();
        // Refreshing the settings needs some credential, either visitor or login.
        if(!IsUnlogin)
            RefreshVisitorSettingCommand.TryExecuteAsync();
    }


    // 清空当前游客Token
    public void ClearVisitorInfo()
   
    {
        App.GetService<IUserTokenReader, UserTokenProvider>().ClearVisitorInfo();
        // update is false, so clearing the token does not at once request a new visitor token.
        RefreshVisitorInfo(false);
    }

    // 从本地插件缓存拉取用户信息
    private void InitUserInfoFromLocal()
    {
        if (IsLogin)
        {
            // An empty response object replaces a null from the provider, so the field reads below
            // still work.
            _userInfo = App.GetService<IUserInfoReader, UserInfoProvider>().GetMeUserInfo() ??
                        new MeUserInfoResp();
            Nickname = _userInfo.Nickname;
            DisplayName = Nickname;
            Avatar = _userInfo.Avatar.NullOrEmptyDefault(Constants.DEFAULT_AVATAR);
            Intro = _userInfo.Intro;
            Verified = _userInfo.VerifiedAuthor;
            VerifyStatus = _userInfo.VerifyStatus;
            Wallpapers = _userInfo.Wallpapers;
            // Falls back to the raw count as text; for example, Wallpapers 12 with an empty
            // display string gives "12".
            WallpapersDisplay = _userInfo.WallpapersDisplay.IsNullOrEmpty() ? _userInfo.Wallpapers.ToString() : _userInfo.WallpapersDisplay;
        }
        else
        {
            // Only the cached profile is dropped; the bound fields keep their values until
            // InitUserInfoToDefault resets them.
            _userInfo = null;
        }
    }
    
    private void InitUserSettingFromLocal()
    {
        // Rebuilt from the provider's stored values, not from a response, so the object matches
        // what was saved.
        _visitorSetting = new VisitorSettingResp {
            EnableWallpaperPush = App.GetService<IUserInfoReader, UserInfoProvider>().EnableWallpaperPush(),
            EnableAcitivityPush = App.GetService<IUserInfoReader, UserInfoProvider>().EnableActivityPush()
        };
    }

    /// <summary>
    /// Stores and republishes only when the server reports success with data; a failure leaves the
    /// local settings unchanged and raises no event.
    /// </summary>
    public async Task UpdateVisitorSetting(Dictionary<string, object> setting)
    {
        var settingResp = await App.GetService<EngineClient>().UpdateVisitorSetting(setting);
        var setting2 = settingResp.Data;
        if (settingResp.IsSuccess && setting2 != null)
        {
            App.GetService<IUserInfoReader, UserInfoProvider>().UpdateVisitorSettingBatch(
                enableWallpaperPush: setting2.EnableWallpaperPush,
                enableActivityPush: setting2.EnableAcitivityPush
            );
            InitUserSettingFromLocal();
            // OnUserInfoChange posts only for logged-in users, so a visitor's setting change
            // raises no event.
            OnUserInfoChange();
        }
    }

    /// <summary>
    /// Backs GetVisitorInfoCommand. It returns at once, with no state refresh, when the
    /// ENABLE_VISITOR main-domain setting is 0; otherwise it logs in with the device id and
    /// Channel.
    /// </summary>
    [RelayCommand]
    private async Task GetVisitorInfo()
    {   
        // 检查游客认证是否开启
        if (App.GetService<LogicSettingService>().GetInt(LogicSettingGroups.GROUP_CONFIG_MAIN_DOMAIN, LogicSettingKV.ENABLE_VISITOR) == 0) return;
        var resp = await App.GetService<EngineClient>().VisitorLogin(
            App.GetService<IUserTokenReader, UserTokenProvider>().GetDeviceId(),
            Channel
        );
        if (resp.IsSuccess)
        {
            Log.Information(DEVICE_TOKEN_UPDATED);
            var info = resp.Data;
            // Saved before RefreshVisitorInfo so the reread picks up the new token.
            App.GetService<IUserTokenReader, UserTokenProvider>().UpdateVisitorInfo(info.VisitorId, info.Token);
            _visitorChanged = true;
        }
        else
        {
            Log.Information(DEVICE_TOKEN_UPDATED_FAILURE, resp.ErrMsg);
        }
        // Runs on both success and failure; update false keeps RefreshVisitorInfo from starting
        // this command again. OnVisitorLogin then posts only if the result is a visitor.
        RefreshVisitorInfo(false);
        OnVisitorLogin();
    }

    /// <summary>
    /// Backs SaveTokenInfoCommand: it stores every token field, recomputes the flags, announces the
    /// login, then fetches the profile and the payment info one after the other.
    /// </summary>
    [RelayCommand]
    private async Task SaveTokenInfo(TokenInfoResp tokenInfo)
    {   
        App.GetService<IUserTokenReader, UserTokenProvider>()
            .UpdateBatch(tokenInfo.UserId, tokenInfo.Token, tokenInfo.Encrypt, tokenInfo.RegisterTime, tokenInfo.Phone,
                tokenInfo.IsNew, tokenInfo.Debug);
        // Must come before OnLogin, which checks IsLogin and sends _tokenInfo.
        InitTokenInfoFromLocal();
        OnLogin();
        // If the profile fetch fails, its update is skipped, but the payment fetch below still
        // runs.
        var userInfoResp = await App.GetService<EngineClient>().GetUsersMe(); // 获取用户信息
        var userInfo2 = userInfoResp.Data;
        if (userInfoResp.IsSuccess && userInfo2 != null)
        {
            App.GetService<IUserInfoReader, UserInfoProvider>().UpdateMeInfoBatch(
                nickname: userInfo2.Nickname,
                avatar: userInfo2.Avatar,
                intro: userInfo2.Intro,
                verifiedAuthor: userInfo2.VerifiedAuthor,
                verifyStatus: userInfo2.VerifyStatus,
                wallpapers: userInfo2.Wallpapers,
                wallpapersDisplay: userInfo2.WallpapersDisplay
            );
            InitUserInfoFromLocal();
            OnUserInfoChange();
        }
        // Payment info is kept only in the provider; no field here holds it, and the event carries
        // the unchanged _userInfo.
        var paymentResp = await App.GetService<EngineClient>().GetUserPaymentInfo();
        var payment2 = paymentResp.Data;
        if (paymentResp.IsSuccess && payment2 != null)
        {
            App.GetService<IUserInfoReader, UserInfoProvider>().UpdatePaymentInfoBatch(
                cumulativeOrder: payment2.CumulativeOrder,
                cumulativePayment: payment2.CumulativePayment,
                lastOrderTime: payment2.LastOrderTime,
                firstOrderTime: payment2.FirstOrderTime
            );
            OnUserInfoChange();
        }
    }

    /// <summary>
    /// Backs RefreshMeInfoCommand: the same profile and payment fetches as SaveTokenInfo, without
    /// touching the token state.
    /// </summary>
    [RelayCommand]
    private async Task RefreshMeInfo()
    {   
        var userInfoResp = await App.GetService<EngineClient>().GetUsersMe(); // 获取用户信息
        var userInfo2 = userInfoResp.Data;
        if (userInfoResp.IsSuccess && userInfo2 != null)
        {
            App.GetService<IUserInfoReader, UserInfoProvider>().UpdateMeInfoBatch(
                nickname: userInfo2.Nickname,
                avatar: userInfo2.Avatar,
                intro: userInfo2.Intro,
                verifiedAuthor: userInfo2.VerifiedAuthor,
                verifyStatus: userInfo2.VerifyStatus,
                wallpapers: userInfo2.Wallpapers,
                wallpapersDisplay: userInfo2.WallpapersDisplay
            );
            InitUserInfoFromLocal();
            OnUserInfoChange();
        }
        var paymentResp = await App.GetService<EngineClient>().GetUserPaymentInfo();
        var payment2 = paymentResp.Data;
        if (paymentResp.IsSuccess && payment2 != null)
        {
            App.GetService<IUserInfoReader, UserInfoProvider>().UpdatePaymentInfoBatch(
                cumulativeOrder: payment2.CumulativeOrder,
                cumulativePayment: payment2.CumulativePayment,
                lastOrderTime: payment2.LastOrderTime,
                firstOrderTime: payment2.FirstOrderTime
            );
            OnUserInfoChange();
        } 
    }
    
    /// <summary>
    /// Backs RefreshVisitorSettingCommand: it stores the server's push switches, then rebuilds
    /// _visitorSetting from the provider.
    /// </summary>
    [RelayCommand]
    private async Task RefreshVisitorSetting()
    {   
        var resp = await App.GetService<EngineClient>().GetVisitorSetting();
        var setting = resp.Data;
        if (resp.IsSuccess && setting != null)
        {
            App.GetService<IUserInfoReader, UserInfoProvider>().UpdateVisitorSettingBatch(
                enableWallpaperPush: setting.EnableWallpaperPush,
                enableActivityPush: setting.EnableAcitivityPush
            );
            InitUserSettingFromLocal();
            OnUserInfoChange();
        }
    }

    public void OnVisitorLogin()
    {
        // Posts only while a visitor; allProcess sends the event to the other processes as well.
        if (!IsVisitor) return;
        Log.Debug(VISITOR_LOGIN);
        App.GetService<EventBusService>().PostEvent(new VisitorInfoChangedEvent(_visitor), allProcess: true);
    }
    
    public void OnLogin()
    {
        if (!IsLogin) return;
        // Starts the push connection without awaiting it, then announces the token.
        App.GetService<PushService>().ConnectCommand.TryExecuteAsync();
        App.GetService<EventBusService>().PostEvent(new TokenInfoChangedEvent(_tokenInfo), allProcess: true);
    }

    public void OnUserInfoChange()
    {
        if (!IsLogin) return;
        App.GetService<EventBusService>().PostEvent(new UserInfoChangedEvent(_userInfo), allProcess: true);
    }

    public void Logout()
    {
        // Does nothing unless logged in. It cancels push, calls LogoutToken, resets the fields and
        // clears the stored id and token, then gets a visitor token.
        if (!IsLogin) return;
        App.GetService<PushService>().ConnectCommand.Cancel();
        App.GetService<EngineClient>().LogoutToken();
        InitUserInfoToDefault();
        _tokenInfo = null;
        _userInfo = null;
        // Clears the provider's stored credentials as well as the cached _tokenInfo.
        App.GetService<IUserTokenReader, UserTokenProvider>().UserId = null;
        App.GetService<IUserTokenReader, UserTokenProvider>().Token = null;
        // Runs after _tokenInfo is nulled, so HasLoginInfo is false; force true requests a new
        // visitor token no matter what the flags say.
        RefreshVisitorInfo(true, true);
        // The null payloads tell listeners that the user and the token are gone; LogoutEvent is
        // posted without allProcess.
        App.GetService<EventBusService>().PostEvent(new UserInfoChangedEvent(_userInfo), allProcess: true);
        App.GetService<EventBusService>().PostEvent(new TokenInfoChangedEvent(_tokenInfo), allProcess: true);
        App.GetService<EventBusService>().PostEvent(new LogoutEvent());
    }
}
