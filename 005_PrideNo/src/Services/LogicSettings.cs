/*
 * Names the setting groups and keys used to address values in the group→key→value map that the
 * settings service syncs and reads. Group holds the group names, and Key holds the key names of
 * all groups in one flat list. A constant in Key does not record its group, so each lookup must
 * pair it with the right Group constant, as the banner comments in Key indicate. Values are
 * matched as written, case included, because the service's dictionaries use the default string
 * comparer, and several values differ from their constant's name.
 */
namespace PrideNo.Services
{
    /// <summary>
    /// 业务设置的 Group 和 Key 常量定义。
    /// 只需关注 Group → Key → 类型 → 默认值，服务端自动匹配下发。
    /// </summary>
    public static class LogicSettings
    {
        /// <summary>
        /// 设置分组（共14组）。
        /// </summary>
        public class Group
        {
            /// <summary>
            /// Each value here is sent as a group name in the SyncGroups request and keys the outer
            /// cache dictionary, so renaming a value makes reads look under the new name, not under
            /// rows stored with the old one.
            /// </summary>
            public const string WALLPAPER_PREVIEW = "wallpaper_preview";
            /// <summary>
            /// The game and harmonization keys listed for this group lack the guide_video_ prefix
            /// the other guide keys have; for example, GUIDE_VIDEO_GAME_NEW is "game_new".
            /// </summary>
            public const string WALLPAPER_GUIDE = "wallpaper_guide";
            /// <summary>
            /// This is not the same group as SETTING_WALLPAPER: the words are swapped, so
            /// "wallpaper_setting" and "setting_wallpaper" hold separate key sets. Keys listed here
            /// include IMAGE_QUALITY_SETTING, whose value starts with a capital I, and
            /// WINDOW_ALL_GPU, whose value ends in capitals; both must be matched exactly.
            /// </summary>
            public const string WALLPAPER_SETTING = "wallpaper_setting";
            public const string WALLPAPER_FUNCTION = "wallpaper_function";
            /// <summary>
            /// The only key listed under this group's banner is k1, whose value "1k" is the
            /// constant name reversed.
            /// </summary>
            public const string WALLPAPER_EVENT_TRACKING = "wallpaper_event_tracking";
            /// <summary>
            /// One key listed under this group's banner has the bare value "switch", which stays
            /// unambiguous only because keys are scoped by group.
            /// </summary>
            public const string ENGINE_VULKAN = "engine_vulkan";
            /// <summary>
            /// Keys here carry a _new suffix, such as PICTURE_MODE_NEW and LAPTOP_POWER_NEW, and
            /// are distinct from PICTURE_MODE and LAPTOP_POWER listed under other groups, so
            /// reading an unsuffixed key here finds nothing and yields the getter's default.
            /// </summary>
            public const string WALLPAPER_LOG_REPORT = "wallpaper_log_report";
            /// <summary>
            /// The same string is used as the group in LogicSettingService.VideoPaperKeys, so the
            /// two keys named there are removed from this group's cache at start-up; renaming
            /// either side breaks that match.
            /// </summary>
            public const string SETTING_WALLPAPER = "setting_wallpaper";
            public const string VIDEO_RESOLUTION = "video_resolution";
            public const string WALLPAPER_COMPETITIVE = "wallpaper_competitive";
            public const string WALLPAPER_PLAY = "wallpaper_play";
            /// <summary>
            /// The cache stores only strings, so whether a key such as ROTATION_INTERVAL or
            /// CUSTOM_ROTATION_MAX is read as an int, long, bool or string is chosen by the
            /// caller's getter.
            /// </summary>
            public const string WALLPAPER_ROTATION = "wallpaper_rotation";
            public const string WALLPAPER_CLOUD_MUSIC = "wallpaper_cloud_music";
            /// <summary>
            /// The key listed for this group is WALLPAPER_SHARE_ENTRANCE, with the bare value
            /// "entrance".
            /// </summary>
            public const string WALLPAPER_SHARE = "wallpaper_share";
        }

        /// <summary>
        /// 各分组下的业务设置 Key。
        /// </summary>
        public class Key
        {
            // ========== wallpaper_guide（引导视频/图片）==========

            /// <summary>引导图片（JSON 数组）</summary>
            public const string GUIDE_IMAGES = "guide_images";
            /// <summary>动态壁纸引导视频（新）</summary>
            public const string GUIDE_VIDEO_NEW = "guide_video_new";
            /// <summary>音乐壁纸引导视频（新）</summary>
            public const string GUIDE_VIDEO_MUSIC_NEW = "guide_video_music_new";
            /// <summary>音乐壁纸 VUID（新）</summary>
            public const string GUIDE_VIDEO_MUSIC_ID = "guide_video_music_id";
            /// <summary>鼠标壁纸引导视频（新）</summary>
            public const string GUIDE_VIDEO_MOUSE_NEW = "guide_video_mouse_new";
            /// <summary>鼠标壁纸 VUID（新）</summary>
            public const string GUIDE_VIDEO_MOUSE_ID = "guide_video_mouse_id";
            /// <summary>自定义壁纸引导视频（新）</summary>
            public const string GUIDE_VIDEO_CUSTOM_NEW = "guide_video_custom_new";
            /// <summary>自定义壁纸 VUID（新）</summary>
            public const string GUIDE_VIDEO_CUSTOM_ID = "guide_video_custom_id";
            /// <summary>时间壁纸引导视频（新）</summary>
            public const string GUIDE_VIDEO_TIME_NEW = "guide_video_time_new";
            /// <summary>时间壁纸 VUID（新）</summary>
            public const string GUIDE_VIDEO_TIME_ID = "guide_video_time_id";
            /// <summary>监控壁纸引导视频（新）</summary>
            public const string GUIDE_VIDEO_MONITOR_NEW = "guide_video_monitor_new";
            /// <summary>监控壁纸 VUID（新）</summary>
            public const string GUIDE_VIDEO_MONITOR_ID = "guide_video_monitor_id";
            /// <summary>云音乐壁纸引导视频（新）</summary>
            public const string GUIDE_VIDEO_CLOUD_MUSIC_NEW = "guide_video_cloud_music_new";
            /// <summary>云音乐壁纸 VUID（新）</summary>
            public const string GUIDE_VIDEO_CLOUD_MUSIC_ID = "guide_video_cloud_music_id";
            /// <summary>游戏壁纸引导视频（新）</summary>
            public const string GUIDE_VIDEO_GAME_NEW = "game_new";
            /// <summary>游戏壁纸 VUID（新）</summary>
            public const string GUIDE_VIDEO_GAME_ID = "game_id";
            /// <summary>和谐号列车壁纸引导视频（新）</summary>
            public const string GUIDE_VIDEO_HARMONIZATION_NEW = "harmonization_new";
            /// <summary>和谐号列车壁纸 VUID（新）</summary>
            public const string GUIDE_VIDEO_HARMONIZATION_ID = "harmonization_id";

            // ========== wallpaper_preview（预览设置）==========

            /// <summary>倒计时时长（秒）</summary>
            public const string COUNTDOWN = "countdown";

            // ========== wallpaper_setting（壁纸设置）==========

            /// <summary>音乐壁纸封面 URL</summary>
            public const string MUSIC_COVER = "music_cover";
            /// <summary>播放器设置</summary>
            public const string PLAYER_SETTING = "player_setting";
            /// <summary>窗口 GPU 开关</summary>
            public const string WINDOW_ALL_GPU = "window_all_GPU";
            /// <summary>自定义壁纸设置</summary>
            public const string CUSTOMIZE = "customize";
            /// <summary>画质选择</summary>
            public const string PICTURE_MODE = "picture_mode";
            /// <summary>高清壁纸采集时长</summary>
            public const string IMAGE_QUALITY_SETTING = "Image_quality_setting";

            // ========== wallpaper_function（功能开关）==========

            /// <summary>内容过滤开关</summary>
            public const string CONTENT = "content";
            /// <summary>内容轮播开关</summary>
            public const string CONTENT_ROTATION = "content_rotation";
            /// <summary>设置壁纸失败文案</summary>
            public const string SET_WALLPAPER_FAIL = "set_wallpaper_fail";
            /// <summary>免登录开关</summary>
            public const string NO_LOGIN_SWITCH = "no_login_switch";

            // ========== wallpaper_event_tracking ==========

            /// <summary>1k 参数</summary>
            public const string k1 = "1k";

            // ========== engine_vulkan ==========

            /// <summary>腾讯桌面配置</summary>
            public const string TENCENT_DESKTOP = "tencent_desktop";
            /// <summary>腾讯桌面开关</summary>
            public const string TENCENT_SWITCH = "switch";
            /// <summary>UU 客户端自动设置</summary>
            public const string UU_CLIENT_AUTO_SET = "uu_client_auto_set";
            /// <summary>笔记本电源状态</summary>
            public const string LAPTOP_POWER = "laptop_power";
            /// <summary>驱动版本</summary>
            public const string DRIVER_VERSION = "driver_version";
            /// <summary>引导教程开关</summary>
            public const string BOOTING_TUTORIAL = "booting_tutorial";
            /// <summary>引导教程步骤 1</summary>
            public const string BOOTING_TUTORIAL_1 = "booting_tutorial_1";
            /// <summary>引导教程步骤 2</summary>
            public const string BOOTING_TUTORIAL_2 = "booting_tutorial_2";

            // ========== wallpaper_log_report ==========

            /// <summary>播放器设置（含播放逻辑 playFirst/playLast）</summary>
            public const string PLAYER_SETTING_NEW = "player_setting_new";
            /// <summary>网页壁纸设置</summary>
            public const string HTML_WALLPAPER_SETTING_NEW = "html_wallpaper_setting_new";
            /// <summary>画质选择（新）</summary>
            public const string PICTURE_MODE_NEW = "picture_mode_new";
            /// <summary>笔记本电源状态（新）</summary>
            public const string LAPTOP_POWER_NEW = "laptop_power_new";

            // ========== setting_wallpaper ==========

            /// <summary>UU 客户端二次设置文案</summary>
            public const string UU_TEXT = "uu_text";

            // ========== wallpaper_rotation ==========

            /// <summary>自定义页轮播上限</summary>
            public const string CUSTOM_ROTATION_MAX = "custom_rotation_max";
            /// <summary>轮播播放顺序</summary>
            public const string WALLPAPER_PLAY_IN_TURN = "wallpaper_play_in_turn";
            /// <summary>轮播间隔</summary>
            public const string ROTATION_INTERVAL = "rotation_interval";

            // ========== OTA + DCDN ==========

            /// <summary>第三方应用封禁渠道</summary>
            public const string THIRD_APPLICATION_BAN_CHANNEL = "third_application_ban_channel";
            /// <summary>第三方应用最低版本</summary>
            public const string THIRD_APPLICATION_BAN_VERSION = "third_application_ban_version";
            /// <summary>HTTPDNS 开关</summary>
            public const string HTTPDNS_SWITCH = "httpdns_switch";
            /// <summary>DCDN 实时配置</summary>
            public const string DCDN_CONFIGURATION = "dcdn_configuration";

            // ========== wallpaper_share ==========

            /// <summary>分享入口类型</summary>
            public const string WALLPAPER_SHARE_ENTRANCE = "entrance";
        }
    }
}
