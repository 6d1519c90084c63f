/*
 * Holds string names as constants in two nested classes, Group and Key, so callers use a constant
 * instead of retyping the text. Nothing here reads or checks them; the string value, not the
 * constant's identifier, is what gets passed on.
 */
namespace ElbeLix.Services;

public static class LogicSettings
{
    /// <summary>
    /// Group values are all lowercase snake case. Being const, each value is copied into the code
    /// that uses it at compile time, so changing one means rebuilding that code too.
    /// </summary>
    public class Group
    {
        public const string WALLPAPER_PREVIEW = "wallpaper_preview";
        public const string WALLPAPER_GUIDE = "wallpaper_guide";
        public const string WALLPAPER_SETTING = "wallpaper_setting";
        public const string WALLPAPER_FUNCTION = "wallpaper_function";
        public const string WALLPAPER_EVENT_TRACKING = "wallpaper_event_tracking";
        public const string ENGINE_VULKAN = "engine_vulkan";
        public const string WALLPAPER_LOG_REPORT = "wallpaper_log_report";
        public const string WALLPAPER_RESOURCE_USAGE = "wallpaper_resource_usage";
        public const string WALLPAPER_RENEW = "wallpaper_renew";

        /// <summary>
        /// Second run of group names after a blank line. All start with wallpaper_ except
        /// SETTING_WALLPAPER.
        /// </summary>
        public const string SETTING_WALLPAPER = "setting_wallpaper";
        public const string WALLPAPER_SYSTEM = "wallpaper_system";
        public const string WALLPAPER_ALERT = "wallpaper_alert";
        public const string WALLPAPER_PUSH = "wallpaper_push";
        public const string WALLPAPER_ROTATION = "wallpaper_rotation";
        public const string WALLPAPER_CLOUD_MUSIC = "wallpaper_cloud_music";
        public const string WALLPAPER_SHARE = "wallpaper_share";
        public const string WALLPAPER_COMPETITIVE = "wallpaper_competitive";
    }
    /// <summary>
    /// Key values mostly mirror their constant names in lowercase, but several do not, so check the
    /// string itself before matching it against stored data.
    /// </summary>
    public class Key
    {
        public const string GUIDE_IMAGES = "guide_images";
        public const string COUNTDOWN = "countdown";
        public const string MUSIC_COVER = "music_cover";
        public const string PLAYER_SETTING = "player_setting";
        /// <summary>
        /// The value keeps uppercase GPU, while the rest of it is lowercase.
        /// </summary>
        public const string WINDOW_ALL_GPU = "window_all_GPU";
        public const string CUSTOMIZE = "customize";
        public const string PICTURE_MODE = "picture_mode";
        /// <summary>
        /// The value starts with a capital I, unlike its neighbours.
        /// </summary>
        public const string IMAGE_QUALITY_SETTING = "Image_quality_setting";
        public const string CONTENT = "content";
        public const string COMPETING_PRODUCTS = "competing_products";
        public const string COMPETING_PROCESS_WHITELIST = "competing_process_whitelist";
        public const string SET_WALLPAPER_FAIL = "set_wallpaper_fail";
        public const string REPORT_GAP = "report_gap";
        public const string UI_ENFORCE_SWITCH = "ui_enforce_switch";
        public const string NO_LOGIN_SWITCH = "no_login_switch";
        /// <summary>
        /// The constant says WINDOWS, but the value is window_version.
        /// </summary>
        public const string WINDOWS_VERSION = "window_version";
        public const string ENGINE_START_TIMEOUT = "engine_start_timeout";
        public const string ENGINE_INSTALL_TIMEOUT = "engine_install_timeout";
        public const string ENGINE_CRASH_RETRY_LIMIT = "engine_crash_retry_limit";
        public const string BEGIN_TIME = "begin_time";
        public const string TIME_INTERVAL = "time_interval";
        public const string DRIVER_VERSION = "driver_version";
        public const string ICON_DISPLAYS_DETECTION = "icon_displays_detection";
        public const string RESOURCE_USAGE_SETTING_CLOSE = "resource_usage_setting_close";
        public const string RESOURCE_USAGE_TIMING_CLOSE = "resource_usage_timing_close";
        public const string RESOURCE_USAGE_TIMING_INTERVAL = "resource_usage_timing_interval ";
        /// <summary>
        /// The value reads switching_times, not switch_times as in the constant name.
        /// </summary>
        public const string DDPROJECT_SWITCH_TIMES = "ddproject_switching_times";
        public const string TEXT = "text";
        public const string COMMENT_INTERVAL = "comment_interval";
        public const string NEED_CLEAR_WORKINGSET = "need_clear_workingset";
        public const string THIRD_APPLICATION_SOUND_WHITELIST = "third_application_sound_whitelist";
        public const string HTTPDNS_SWITCH = "httpdns_switch";
        public const string DCDN_CONFIGURATION = "dcdn_configuration";
        /// <summary>
        /// The RENEW_ prefix appears only in the constant name; the value has no renew_ part. The
        /// same holds for the next key.
        /// </summary>
        public const string RENEW_MAIN_APP_CHECK_INTERVAL_MINUTES = "main_app_check_interval_minutes";
        public const string RENEW_EDITOR_CHECK_INTERVAL_MINUTES = "editor_check_interval_minutes";
        public const string MOUSE_LEAVE_HOOK = "mouse_leave_hook";
        public const string DESKTOP_INPUT_HOOK = "desktop_input_hook";
        public const string DESKTOP_INPUT_IME = "desktop_input_ime";
    }

}
