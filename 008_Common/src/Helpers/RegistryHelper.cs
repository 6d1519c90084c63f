/*
 * Reads, writes and deletes per-user registry values under HKEY_CURRENT_USER, mostly in four fixed
 * subkeys whose paths come from the string table: an app subkey, a behavior subkey, a config
 * subkey and a carousel subkey. A subkey is opened for one call and disposed at once. Exceptions
 * are logged, not thrown, so on failure callers get null, an empty string or a stated default. The
 * engine, once-flag, dialog and startup-parameter helpers are typed wrappers over the config and
 * behavior subkeys, so they share values with the generic Set/Get calls for the same name. It also
 * edits another program's per-user key and lists installed programs, caching that list for the
 * life of the process.
 */
using Common.Config;
using Common.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Resources;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Common.Helpers
{
    //适用于存客户端自身产生的数据，与webview里的数据没有关系
    public static class RegistryHelper
    {
        //强制最佳引擎参数设置
        public const string EngineOptimizeLevel = "OptimizeLevel"; //优化等级
        public const string EngineGuardThread = "GuardThread";     //守护线程数
        public const string EngineZeroCopy = "ZeroCopy";           //零拷贝方式

        public const string EngineCanFallback = "CanFallback"; // 镜像是否可回退;

        public const string EngineUseDX12 = "UseDX12"; //是否启用dx12特性
        public const string EngineNativeSupportVulkan = "NativeSupportVulkan"; // 系统端运行环境是否支持Vulkan;
        public const string EngineNativeSupportDX12 = "NativeSupportDX12";  //系统端运行环境是否支持DX12特性
        public const string EngineVulkanVersion = "VulkanVersion";  //系统端Vulkan版本
        public const string EngineDX12Version = "DX12Version";  //系统端DX12版本

        public const string EnginePreferRender = "PreferRender"; // 引擎渲染方式，core和uiclient的需求不一样。core要求有值必有值，fallback靠等core的反馈。uiclient要求可空，可空则告诉core用core的
        //全局行为
        public const string BehaviorOnJMLogin = "JMID";                                  //白名单id
        public const string BehaviorOnWallpaperRunning = "BehaviorOnWallpaperRunning";   //【废弃】播放了动态壁纸后执行的行为
        public const string BehaviorOnWallpaperUIRunning = "BehaviorOnWallpaperUIRunning"; //播放动态壁纸时ui执行的行为
        public const string BehaviorOnCloudMusicFirstClick = "BehaviorOnCloudMusicFirstClick";// 云音乐壁纸第一次点击事件
        public const string CloudMusicCommentInterval = "CloudMusicCommentInterval";     //云音乐壁纸评论推送时间间隔
        public const string CloudMusicNeedClearWorkingset = "CloudMusicNeedClearWorkingset"; //云音乐壁纸清理内存配置

        //修正后的行为
        public const string CompetingProcessWhiteList = "CompetingProcessWhiteList"; //冲突进程白名单，逗号分割格式例如 lol.exe,cs.exe

        public const string DesktopWidgetVisible = "DesktopWidgetVisible"; //桌面小组件可见性
        public const string DesktopWidgetHideTipDismissed = "DesktopWidgetHideTipDismissed"; //进入桌面小组件隐藏态后的提示弹窗是否已经可以被忽略了，不会再弹窗
        public const int DesktopWidgetHideTipDismissed_Yes = 1;
        public const string DesktopWidgetPositionX = "DesktopWidgetPositionX"; //桌面小组件位置-x
        public const string DesktopWidgetPositionY = "DesktopWidgetPositionY"; //桌面小组件位置-y
        public const string AudioAppWhiteList = "AudioAppWhiteList"; //音频流程白名单，动态壁纸播放的时候，不播放该列表里的任何一个应用的声音，逗号分割格式例如 lol.exe,cs.exe

        // static wallpaper 相关
        public const string WallpaperMute = "WallpaperMute";
        public const string WallpaperOrder0 = "BackgroundHistoryPath0";
        public const string BackgroundType = "BackgroundType";
        /// <summary>
        /// A path relative to a hive, so it can be passed as the subkey argument of
        /// GetRegistryValue, which opens it under HKEY_CURRENT_USER.
        /// </summary>
        public const string SystemWallpapersSubKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Wallpapers"; //系统壁纸注册表键，轮播的时候用到

        public const string CarouselDuration = "CarouselDuration";// 动态壁纸自动切换开关：0（未开启）、1（开启）
        public const string CarouselDurationS = "CarouselDurationS";// 动态壁纸自动切换间隔，单位秒
        public const string CarouselIntroduction = "CarouselIntroduction";// 动态壁纸自动切换提示（新用户提示：0（未提示）、1（已提示））
        public const string CarouselCurrentWallpaper = "CarouselCurrentWallpaper";// 记录当前用于轮播的壁纸
        public const string CarouselPlaying = "CarouselPlaying";// 用于轮播的壁纸是否轮播中 "true" or "false"

        /// <summary>
        /// Read from the behavior subkey by CheckOnceFlagOnOverwriteInstall, which treats only the
        /// integer 1 as set. Deleted by RemoveOnceFlagOnOverwriteInstall.
        /// </summary>
        public const string OverriteOnceflag = "onceflag";

        /// <summary>
        /// A value under the behavior subkey, read by GetStartupParamsOnInstallation and deleted by
        /// RemoveStartupParamsOnInstallation.
        /// </summary>
        public const string StartupParams = "startupparams";

        /// <summary>
        /// Written as a bool by SetOnceFlagOnTencentInfo, so the registry holds the text True or
        /// False. Read back by CheckOnceFlagOnTencentInfo.
        /// </summary>
        public const string NotifyOnceFlagOnTencent = "EVSARIA-wallpaperassistant-onceflag";
        public const string NotifyFromTencent = "EVSARIA-tencentwallpaper-inform";

        public const string NotifyOnceFlagOnBaterry = "EVSARIA-battery-onceflag";

        public const string NotifyHtmlGameWallpaper = "EVSARIA-html-game-wallpaper-guide";

        //启动指标埋点（在启动和关闭的时候落盘）
        public const string LastAppOpenTime = "EVSARIA-last-app-open-time";
        public const string LastUiOpenTime = "EVSARIA-last-ui-open-time";
        public const string LastEnginePlayerOpenTime = "EVSARIA-last-engineplayer-open-time";
        public const string LastEngineErrorCode = "EVSARIA-engineplayer-error-code";

        // 分享气泡是否已经弹过
        public const string ShareBubbleShown  = "EVSARIA-share-bubble-shown";

        // The value names below are not in the repository; each stands under its own name.
        public const string REG_START_UP_STATUS = "REG_START_UP_STATUS";
        public const string REG_AUTO_START_STATUS = "REG_AUTO_START_STATUS";
        public const string EXT_REG_DEVICE_RENDER_SUPPORT = "EXT_REG_DEVICE_RENDER_SUPPORT";
        public const string EXT_RED_DEVICE_RENDER_DX_SUPPORT = "EXT_RED_DEVICE_RENDER_DX_SUPPORT";
        public const string EXT_RER_DEVICE_RENDER_MIN_PATCH = "EXT_RER_DEVICE_RENDER_MIN_PATCH";
        public const string EXT_REG_HARDWARE_ACCESS_MODE = "EXT_REG_HARDWARE_ACCESS_MODE";
        public const string registryKeyNetworkTemplate = "registryKeyNetworkTemplate";

        private const string ElbeLix_RegistryData_Path = "SOFTWARE\\Zenvalor\\ElbeLix\\Data";

        // 热点阅兵期间的停止升级的key;
        private const string RG_REVIEW_STOP_UPGRADE = "ReviewStopUpgrade";

        /// <summary>
        /// Opened writable but never created by TryAddWhiteListToTencentDesktopGoRegistry, so
        /// nothing is written when this per-user key is absent.
        /// </summary>
        private const string TENCENT_DESKGO_REGISTRY_PATH = "SOFTWARE\\Tencent\\DeskGo";

        private const string REGISTRY_LOCATION = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Filled by the first GetInstalledApps call that finishes without an exception, then
        /// returned as is. It stays null until then.
        /// </summary>
        private static List<InstalledApp> _installedAppCache;

        public static void SetAppRegistryValue(string key, object value)
        {
            try
            {
                // CreateSubKey opens the app subkey writable and creates it first when it is
                // missing, so the first write works on a fresh profile.
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt432());
                if (dir != null)
                {
                    // RegistryKey.SetValue picks the value kind from the runtime type: an int is
                    // stored as a DWORD, a string as a string value, and other types as their
                    // ToString text. A null value throws and is logged below.
                    dir.SetValue(key, value);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt433());
            }
        }

        public static object GetAppRegistryValue(string key)
        {
            object result = null;
            try
            {
                // OpenSubKey opens read-only, so a read never creates the subkey. When the subkey
                // or the value is missing, the result stays null, and the caller cannot tell this
                // from an error.
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt432());
                if (dir != null)
                {
                    // The raw object comes back as stored: an int for a DWORD and a string for a
                    // string value. So a bool written through SetAppRegistryValue reads back as
                    // the text True or False.
                    result = dir.GetValue(key);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt434());
            }
            return result;
        }

        public static void RemoveAppRegistry(string key)
        {
            try
            {
                // Opened writable because DeleteValue needs write access.
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt432(), true);
                if (dir != null)
                {
                    // This one-argument DeleteValue throws when the value does not exist, so
                    // removing an absent name ends in the catch and is logged as an error. The
                    // subkey itself is kept.
                    dir.DeleteValue(key);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt435());
            }
        }

        public static object GetRegistryValue(string subkey, string key)
        {
            object result = null;
            try
            {
                // The subkey path is supplied by the caller and is relative to HKEY_CURRENT_USER,
                // for example SystemWallpapersSubKey. A missing subkey or value yields null.
                using var dir = Registry.CurrentUser.OpenSubKey(subkey);
                if (dir != null)
                {
                    result = dir.GetValue(key);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt436());
            }
            return result;
        }

        public static void SetBehaviorRegistryValue(string key, object value)
        {
            try
            {
                // Behavior subkey. It also holds the once flags, dialog flags and startup
                // parameters that the typed helpers further down read and write, so a name set
                // here is seen there too.
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt437());
                if (dir != null)
                {
                    dir.SetValue(key, value);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt438());
            }
        }

        public static object GetBehaviorRegistryValue(string key)
        {
            object result = null;
            try
            {
                // Null when the behavior subkey or the value is missing, or when opening it
                // throws.
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt437());
                if (dir != null)
                {
                    result = dir.GetValue(key);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt439());
            }
            return result;
        }

        public static void RemoveBehaviorRegistry(string key)
        {
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt437(), true);
                if (dir != null)
                {
                    // An absent value makes DeleteValue throw, and this is logged like any other
                    // failure.
                    dir.DeleteValue(key);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt440());
            }
        }



        public static void SetConfigRegistryValue(string key, object value)
        {
            try
            {
                // Config subkey. SetZeroCopy, SetOptimizeLevel and SetGuardThread write to this
                // same subkey, so calling this method with EngineZeroCopy and calling SetZeroCopy
                // change the same value.
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt441());
                if (dir != null)
                {
                    dir.SetValue(key, value);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt442());
            }
        }

        public static object GetConfigRegistryValue(string key)
        {
            object result = null;
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt441());
                if (dir != null)
                {
                    result = dir.GetValue(key);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt443());
            }
            return result;
        }

        public static void RemoveConfigRegistry(string key)
        {
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt441(), true);
                if (dir != null)
                {
                    dir.DeleteValue(key);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt444());
            }
        }

        //轮播用到的注册表相关
        public static void SetCarouselRegistryValue(string key, object value)
        {
            try
            {
                // Carousel subkey, which holds the Carousel* names declared above. It is separate
                // from the other subkeys, so a name written here is not seen by the config or
                // behavior getters.
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt445());
                if (dir != null)
                {
                    dir.SetValue(key, value);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt446());
            }
        }

        public static object GetCarouselRegistryValue(string key)
        {
            object result = null;
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt445());
                if (dir != null)
                {
                    result = dir.GetValue(key);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt447());
            }
            return result;
        }

        public static void RemoveCarouselRegistry(string key)
        {
            try
            {
                // Deleting an absent value throws and is logged, as in the other Remove methods.
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt445(), true);
                if (dir != null)
                {
                    dir.DeleteValue(key);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt448());
            }
        }

        //强制最佳引擎 - 设置零拷贝方式
        public static void SetZeroCopy(string value)
        {
            try
            {
                // The second argument makes the handle writable. CreateSubKey also creates the
                // config subkey when it is absent.
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt441(), true);
                if (dir != null)
                {
                    // A string argument is stored as a string value, so GetZeroCopy reads back
                    // text, not a number.
                    dir.SetValue(EngineZeroCopy, value);
                }
            }
            catch (Exception e)
            {
                // The exception text is passed as a template argument, not as the exception
                // parameter, so the log entry carries it as a property value.
                Log.Error(StringTable.StringAt450(), e.ToString());
            }
        }

        //强制最佳引擎 - 获取零拷贝方式
        public static string GetZeroCopy()
        {
            // Stays k_Empty when the subkey is missing or opening it throws. k_Empty is also the
            // fallback given to SafeString for the stored value.
            string result = AppConstants.k_Empty;
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt441());
                if (dir != null)
                {
                    result = dir.GetValue(EngineZeroCopy).SafeString(AppConstants.k_Empty);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt451());
            }

            // Logged on every call, including when the fallback is returned.
            Log.Information(StringTable.StringAt452(), result);
            return result;
        }

        //强制最佳引擎 - 设置优化等级
        public static void SetOptimizeLevel(int value)
        {
            try
            {
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt441(), true);
                if (dir != null)
                {
                    // An int is stored as a DWORD.
                    dir.SetValue(EngineOptimizeLevel, value);
                }
            }
            catch (Exception e)
            {
                Log.Error(StringTable.StringAt454(), e.ToString());
            }
        }

        //强制最佳引擎 - 获取优化等级
        public static int GetOptimizeLevel()
        {
            // Defaults to 1. With no config subkey, or on an exception, 1 is logged and returned.
            // 1 is also the fallback handed to SafeInt for the stored value.
            int result = 1;
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt441());
                if (dir != null)
                {
                    result = dir.GetValue(EngineOptimizeLevel).SafeInt(1);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt455());
            }

            Log.Information(StringTable.StringAt456(), result);
            return result;
        }

        //强制最佳引擎 - 设置守护线程数
        public static void SetGuardThread(int value)
        {
            try
            {
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt441(), true);
                if (dir != null)
                {
                    dir.SetValue(EngineGuardThread, value);
                }
            }
            catch (Exception e)
            {
                Log.Error(StringTable.StringAt458(), e.ToString());
            }
        }

        //强制最佳引擎 - 获取守护线程数
        public static int GetGuardThread()
        {
            // Same pattern as GetOptimizeLevel, with a default of 2 both here and in SafeInt.
            int result = 2;
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt441());
                if (dir != null)
                {
                    result = dir.GetValue(EngineGuardThread).SafeInt(2);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt459());
            }

            Log.Information(StringTable.StringAt460(), result);
            return result;
        }

        public static void SetOnceFlagOnTencentInfo(bool value)
        {
            try
            {
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt437());
                if (dir != null)
                {
                    // A bool is stored as its text, True or False, not as a DWORD.
                    dir.SetValue(RegistryHelper.NotifyOnceFlagOnTencent, value);
                }
            }
            catch (Exception e)
            {
                Log.Error(StringTable.StringAt462(), e.ToString());
            }
        }

        public static bool CheckOnceFlagOnTencentInfo()
        {
            bool result = false;
            try
            {
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt437());
                if (dir != null)
                {
                    // With the second GetValue argument, an absent value comes back as false
                    // before SafeBool sees it. The result is also false when the subkey call
                    // throws.
                    result = dir.GetValue(RegistryHelper.NotifyOnceFlagOnTencent, false).SafeBool(false);
                }
            }
            catch (Exception e)
            {
                Log.Error(StringTable.StringAt462(), e.ToString());
            }
            return result;
        }

        //设置提醒弹窗不要再弹的值
        public static void SetBehaviorOnWebDialogInfo(string key, bool value)
        {
            try
            {
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt437());
                if (dir != null)
                {
                    // Uses the same behavior subkey and the same bool-as-text storage as the once
                    // flag, under a name the caller picks.
                    dir.SetValue(key, value);
                }
            }
            catch (Exception e)
            {
                Log.Error(StringTable.StringAt463(), e.ToString());
            }
        }

        //检测提醒弹窗不要再弹的值
        public static bool CheckBehaviorOnWebDialog(string key)
        {
            bool result = false;
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt437());
                if (dir != null)
                {
                    // Returns false for an unset name, and keeps returning false until
                    // SetBehaviorOnWebDialogInfo stores true under that name.
                    result = dir.GetValue(key, false).SafeBool(false);
                }
            }
            catch (Exception e)
            {
                Log.Error(StringTable.StringAt464(), e.ToString());
            }

            return result;
        }

        //设置提醒弹窗不要再弹的值
        public static void SetBehaviorInfo(string key, string value)
        {
            try
            {
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt437());
                if (dir != null)
                {
                    // Shares the behavior subkey with SetBehaviorRegistryValue, so
                    // GetBehaviorRegistryValue returns the same string for the same name.
                    dir.SetValue(key, value);
                }
            }
            catch (Exception e)
            {
                // The value name is logged with the error text so a failure can be traced to that
                // value.
                Log.Error(StringTable.StringAt465(), key, e.ToString());
            }
        }

        //检测提醒弹窗不要再弹的值
        public static string GetBehaviorInfo(string key)
        {
            string result = AppConstants.k_Empty;
            try
            {
                using var dir = Registry.CurrentUser.CreateSubKey(StringTable.StringAt437());
                if (dir != null)
                {
                    // When the subkey is absent, the result keeps k_Empty. An absent value is
                    // first replaced by k_Empty through GetValue's default and then passed through
                    // SafeString.
                    result = dir.GetValue(key, AppConstants.k_Empty).SafeString(null);
                }
            }
            catch (Exception e)
            {
                Log.Error(StringTable.StringAt466(), key, e.ToString());
            }

            return result;
        }

        // 读取额外的参数 覆盖安装标志
        public static bool CheckOnceFlagOnOverwriteInstall()
        {
            int flag = 0;
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt437());
                if (dir != null)
                {
                    // Only a stored value that converts to exactly 1 counts as set. For example,
                    // 0, 2 or an absent value (defaulted to 0) all make the method return false.
                    flag = dir.GetValue(OverriteOnceflag, 0).SafeInt(0);
                }
            }
            catch (Exception e)
            {
                Log.Error(StringTable.StringAt468(), e.ToString());
            }
            return flag == 1;
        }

        //重置，在框架启动后，下一次安装前，务必清空 OnceFlagOnOverwriteInstall

        public static void RemoveOnceFlagOnOverwriteInstall()
        {
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt437(), true);
                if (dir != null)
                {
                    // DeleteValue throws when the flag is already absent, so a second call in a
                    // row logs an error.
                    dir.DeleteValue(OverriteOnceflag);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt469());
            }
        }

        // 启动参数
        public static string? GetStartupParamsOnInstallation()
        {
            // The two Debug entries bracket the read, so the log shows whether the call got back
            // out.
            Log.Debug(StringTable.StringAt470());
            string result = AppConstants.k_Empty;
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt437());
                if (dir != null)
                {
                    // A missing subkey leaves k_Empty, and a missing value defaults to k_Empty
                    // before SafeString. The declared return type allows null.
                    result = dir.GetValue(StartupParams, AppConstants.k_Empty).SafeString(null);
                }

            }
            catch (Exception e)
            {
                Log.Error(StringTable.StringAt472(), e.ToString());
            }
            Log.Debug(StringTable.StringAt473());

            return result;

        }

        public static void RemoveStartupParamsOnInstallation()
        {
            try
            {
                using var dir = Registry.CurrentUser.OpenSubKey(StringTable.StringAt437(), true);
                if (dir != null)
                {
                    // Throws and logs when no startup parameters are stored.
                    dir.DeleteValue(StartupParams);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, StringTable.StringAt474());
            }
        }

        public static void SetReviewStopUpgrade(int stop)
        {
            // Stored in the app subkey, not the behavior or config subkey. An int becomes a DWORD.
            SetAppRegistryValue(RG_REVIEW_STOP_UPGRADE, stop);
        }

        public static int GetReviewStopUpgrade()
        {
            // GetAppRegistryValue returns null for an absent value or a failed read, and 0 is the
            // fallback passed to SafeInt.
            return GetAppRegistryValue(RG_REVIEW_STOP_UPGRADE).SafeInt(0);
        }

        /// <summary>
        /// Makes sure each of two string values under another program's per-user key contains an
        /// entry, and writes the entry when it is missing. Exceptions are logged, not thrown.
        /// </summary>
        public static void TryAddWhiteListToTencentDesktopGoRegistry()
        {
            try
            {
                // OpenSubKey with true opens the key writable. It returns null when the key does
                // not exist, and then nothing is read or written.
                using var key = Registry.CurrentUser.OpenSubKey(TENCENT_DESKGO_REGISTRY_PATH, true);
                if (key != null)
                {
                    // The as string cast yields null for a non-string value such as a DWORD, and
                    // the next check treats that as empty.
                    var value = key.GetValue(StringTable.StringAt477()) as string;
                    // Contains is an ordinal substring test, so a value already holding the
                    // process name, even inside a longer entry, is left alone. Otherwise the whole
                    // value is replaced by that single name, not appended to. Example: an existing
                    // list of two other process names is overwritten with just this one.
                    if (string.IsNullOrEmpty(value) || !value.Contains(AppConstants.k_LOLMOBILEProcess))
                    {
                        value = AppConstants.k_LOLMOBILEProcess;
                        key.SetValue(StringTable.StringAt477(), value);
                        Log.Information(StringTable.StringAt478());
                    }
                    else
                    {
                        Log.Information(StringTable.StringAt479());
                    }

                    var valueBS = key.GetValue(StringTable.StringAt480()) as string;
                    // Same test and replacement for a second value name and its own entry.
                    if (string.IsNullOrEmpty(valueBS) || !valueBS.Contains(StringTable.StringAt481()))
                    {
                        valueBS = StringTable.StringAt481();
                        key.SetValue(StringTable.StringAt480(), valueBS);
                        Log.Information(StringTable.StringAt482());
                    }
                    else
                    {
                        Log.Information(StringTable.StringAt483());
                    }

                    // Logged after both checks, whether or not anything changed.
                    Log.Information(StringTable.StringAt484());
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, StringTable.StringAt485());
            }
        }

        /// <summary>
        /// Lists programs found under two subkeys of HKEY_LOCAL_MACHINE and one of
        /// HKEY_CURRENT_USER. Only subkeys with a non-empty Name value are kept.
        /// </summary>
        public static List<InstalledApp> GetInstalledApps()
        {
            try
            {
                // The list is built once. Later calls return the cached list even if programs were
                // installed or removed since.
                if (_installedAppCache == null)
                {
                    List<InstalledApp> list = new List<InstalledApp>();
                    // Both paths are read under HKEY_LOCAL_MACHINE, and a path that does not exist
                    // is skipped.
                    string[] array = new string[2] { StringTable.StringAt486(), StringTable.StringAt487() };
                    foreach (string path in array)
                    {
                        using RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(path);
                        if (registryKey == null)
                        {
                            continue;
                        }

                        string[] subKeyNames = registryKey.GetSubKeyNames();
                        foreach (string name in subKeyNames)
                        {
                            using RegistryKey registryKey2 = registryKey.OpenSubKey(name);
                            // A subkey without this value, or with an empty one, is not listed.
                            // Entries are not de-duplicated, so a program registered under both
                            // paths appears twice.
                            string text = registryKey2.GetValue(StringTable.StringAt488())?.ToString();
                            if (!string.IsNullOrEmpty(text))
                            {
                                // RegistryPath joins a prefix, the relative path and the subkey
                                // name with separators from the string table.
                                list.Add(
                                    new InstalledApp
                                    {
                                        Name = text,
                                        Publisher = registryKey2.GetValue(StringTable.StringAt489())?.ToString(),
                                        InstallLocation = registryKey2.GetValue(StringTable.StringAt384())?.ToString(),
                                        RegistryPath = StringTable.StringAt490() + path + StringTable.StringAt491() + name
                                    }
                                );
                            }
                        }
                    }

                    using RegistryKey registryKey3 = Registry.CurrentUser.OpenSubKey(StringTable.StringAt492());
                    // The per-user key is optional. When it is absent, only the machine entries
                    // are kept.
                    if (registryKey3 != null)
                    {
                        string[] subKeyNames2 = registryKey3.GetSubKeyNames();
                        foreach (string name2 in subKeyNames2)
                        {
                            using RegistryKey registryKey4 = registryKey3.OpenSubKey(name2);
                            string text2 = registryKey4.GetValue(StringTable.StringAt488())?.ToString();
                            if (!string.IsNullOrEmpty(text2))
                            {
                                // Here RegistryPath uses registryKey3.Name, which is the full
                                // hive-qualified name, unlike the relative path used for the
                                // machine entries.
                                list.Add(
                                    new InstalledApp
                                    {
                                        Name = text2,
                                        Publisher = registryKey4.GetValue(StringTable.StringAt489())?.ToString(),
                                        InstallLocation = registryKey4.GetValue(StringTable.StringAt384())?.ToString(),
                                        RegistryPath = StringTable.StringAt493() + registryKey3.Name + StringTable.StringAt491() + name2
                                    }
                                );
                            }
                        }
                    }

                    // Assigned only after all three sources are read, so an exception anywhere
                    // leaves the cache null and the next call retries.
                    _installedAppCache = list;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, StringTable.StringAt494());
            }

            // Null if the list has never been built successfully.
            return _installedAppCache;
        }
    }
}
