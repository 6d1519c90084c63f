/*
 * Gathers the server process's string keys in nested static classes grouped by area: launch
 * arguments, tracking events, log heads, upgrade command, wallpaper manifest fields and engine
 * messages. Most members are const strings whose value is "Constants." followed by the nesting
 * path and the member name; for example, Track.WALLPAPER_IS_CLOSED holds
 * "Constants.Track.WALLPAPER_IS_CLOSED". Because the path is part of each value, every such const
 * differs from all the others. Two consts alias Common.Constants, and two Server members are
 * properties rather than consts.
 */
namespace ElbeLix;

/// <summary>
/// The server process's own names (engine messages, tracking, upgrade, launch arguments), apart from
/// the shared Common.Constants. Their texts are not part of this source; each constant is a
/// placeholder made from its own name, so values stay distinct and stable. Server hosts and the
/// engine pipe point at the configured API host and Common's engine pipe.
/// </summary>
internal static class Constants
{
    public const string BLEND_IMAGE_FORM_PATH = "Constants.BLEND_IMAGE_FORM_PATH";

    public static class EnginePlayer
    {
        /// <summary>
        /// The scene engine player's process name.
        /// </summary>
        public const string ENGINE_PROCESS_NAME = Common.Constants.SceneWallpaperRenderProcessName;

        public const string PLAYER_NOTIFY = "Constants.EnginePlayer.PLAYER_NOTIFY";
    }

    public const string PublicUIVersionPathPrefix = "Constants.PublicUIVersionPathPrefix";

    public const string PublicUIVersionPathSuffix = "Constants.PublicUIVersionPathSuffix";

    public static class Rpc
    {
        /// <summary>
        /// Fixed at compile time like ENGINE_PROCESS_NAME, taking
        /// Common.Constants.RpcDDEnginePlayerName unchanged.
        /// </summary>
        public const string RPC_PIPE_SUBFIX = Common.Constants.RpcDDEnginePlayerName;
    }

    /// <summary>
    /// The three RUN_ARG values differ from each other, so a launch argument compared against them
    /// matches at most one.
    /// </summary>
    public const string RUN_ARG_BACKGROUND_PROCESS = "Constants.RUN_ARG_BACKGROUND_PROCESS";

    public const string RUN_ARG_PLAYIMAGE = "Constants.RUN_ARG_PLAYIMAGE";

    public const string RUN_ARG_PLAYVIDEO = "Constants.RUN_ARG_PLAYVIDEO";

    public static class SensorsEvent
    {
        public const string UpdateBegin = "Constants.SensorsEvent.UpdateBegin";
    }

    /// <summary>
    /// These are expression-bodied properties, not consts, so each read fetches
    /// Common.App.AppEnviroments.LogicApi again and follows any change to it. Both names return
    /// that same host.
    /// </summary>
    public static class Server
    {
        public static string EvsaRiaApi => Common.App.AppEnviroments.LogicApi;

        public static string OfficialApi => Common.App.AppEnviroments.LogicApi;
    }

    public static class Track
    {
        public const string WALLPAPER_CLOSE_WALLPAPER = "Constants.Track.WALLPAPER_CLOSE_WALLPAPER";

        public const string WALLPAPER_ERROR_TO_UPLOAD_VIDEO_CARD_PROCESS = "Constants.Track.WALLPAPER_ERROR_TO_UPLOAD_VIDEO_CARD_PROCESS";

        public const string WALLPAPER_IS_CLOSED = "Constants.Track.WALLPAPER_IS_CLOSED";

        public const string WALLPAPER_LOG_PREFIX = "Constants.Track.WALLPAPER_LOG_PREFIX";

        public const string WALLPAPER_PAUSE_RUN_STATE_BACKGROUND = "Constants.Track.WALLPAPER_PAUSE_RUN_STATE_BACKGROUND";

        public const string WALLPAPER_PAUSE_RUN_STATE_FOREGROUND = "Constants.Track.WALLPAPER_PAUSE_RUN_STATE_FOREGROUND";

        public const string WALLPAPER_PERFORMANCE = "Constants.Track.WALLPAPER_PERFORMANCE";
    }

    public static class Upgrade
    {
        public const string DefaultProcessCommand = "Constants.Upgrade.DefaultProcessCommand";
    }

    public static class Wallpaper
    {
        /// <summary>
        /// This LOG_HEAD and WpEngine.LOG_HEAD share a member name but not a value: the enclosing
        /// class name is part of each string.
        /// </summary>
        public const string LOG_HEAD = "Constants.Wallpaper.LOG_HEAD";

        public const string LOG_HEAD_TO_GET_WALLPAPER_SCREEN = "Constants.Wallpaper.LOG_HEAD_TO_GET_WALLPAPER_SCREEN";

        /// <summary>
        /// The paused and playing values differ, so a status string equals at most one of them.
        /// </summary>
        public const string PAUSE_STATUS_PAUSED = "Constants.Wallpaper.PAUSE_STATUS_PAUSED";

        public const string PAUSE_STATUS_PLAYING = "Constants.Wallpaper.PAUSE_STATUS_PLAYING";
    }

    /// <summary>
    /// Holds the engine's two error messages, the FIELD_ names, the manifest file name, a log head
    /// and the LOG_TAG_ values, each keeping the "Constants.WpEngine." form.
    /// </summary>
    public static class WpEngine
    {
        public const string ERROR_MSG_FAILED_CONNECT_TO_ENGINE_RPC_SERVICE = "Constants.WpEngine.ERROR_MSG_FAILED_CONNECT_TO_ENGINE_RPC_SERVICE";

        public const string ERROR_MSG_FAILED_FORWARD_WALLPAPER_ATTR = "Constants.WpEngine.ERROR_MSG_FAILED_FORWARD_WALLPAPER_ATTR";

        public const string FIELD_DEFAULT_COMMAND_STR = "Constants.WpEngine.FIELD_DEFAULT_COMMAND_STR";

        public const string FIELD_IS_NATIVE_WALLPAPER = "Constants.WpEngine.FIELD_IS_NATIVE_WALLPAPER";

        public const string FIELD_WALLPAPER_BUILD_MANIFEST_PATH = "Constants.WpEngine.FIELD_WALLPAPER_BUILD_MANIFEST_PATH";

        public const string FIELD_WALLPAPER_COVER_PATH = "Constants.WpEngine.FIELD_WALLPAPER_COVER_PATH";

        public const string FIELD_WALLPAPER_ID = "Constants.WpEngine.FIELD_WALLPAPER_ID";

        public const string FIELD_WALLPAPER_VIDEO_PATH = "Constants.WpEngine.FIELD_WALLPAPER_VIDEO_PATH";

        public const string FILENAME_WALLPAPER_MANIFEST = "Constants.WpEngine.FILENAME_WALLPAPER_MANIFEST";

        public const string LOG_HEAD = "Constants.WpEngine.LOG_HEAD";

        public const string LOG_TAG_FAILED_TO_GET_SOURCE_FOLDER_FOR = "Constants.WpEngine.LOG_TAG_FAILED_TO_GET_SOURCE_FOLDER_FOR";

        public const string LOG_TAG_NOT_INTENDED_SOURCE_FOLDER_FOR = "Constants.WpEngine.LOG_TAG_NOT_INTENDED_SOURCE_FOLDER_FOR";

        public const string LOG_TAG_WALLPAPER_ATTR_PATH_NOT_EXISTS = "Constants.WpEngine.LOG_TAG_WALLPAPER_ATTR_PATH_NOT_EXISTS";

        public const string LOG_TAG_WALLPAPER_COVER_PATH_NOT_EXISTS = "Constants.WpEngine.LOG_TAG_WALLPAPER_COVER_PATH_NOT_EXISTS";

        public const string LOG_TAG_WALLPAPER_VIDEO_PATH_NOT_EXISTS = "Constants.WpEngine.LOG_TAG_WALLPAPER_VIDEO_PATH_NOT_EXISTS";
    }
}
