/*
 * Classifies ErrorCode values with three independent predicates: whether a code is reported to the
 * backend, shown in the UI, or retried. Each is a plain switch where listed codes return true and
 * everything else returns false, so a newly added code is excluded from all three until it is
 * listed. The lists may overlap, as INVALID_WALLPAPER_DIRECTORY is both backend-reported and
 * retried.
 */
using static Common.Models.ErrorCode;

namespace Common.Models
{
    public static class ErrorCodeExtensions
    {
        /// <summary>
        /// Mostly engine, wallpaper, plugin and upgrade failures; NETWORK_ERROR is not here and
        /// counts only for the UI.
        /// </summary>
        public static bool NeedBackendPost(this ErrorCode code)
        {
            switch (code)
            {
                case TOKEN_INVALID:
                case NWP_WARNING:
                case CAPTURE_FRAME_FAILED:
                case SHADER_LOAD_FAILED:
                case NWP_VERIFY_FAILED:
                case INVALID_PARAMETER:
                case INVALID_WALLPAPER_DIRECTORY:
                case ENGINE_ERROR_EXIT:
                case ENGINE_UNEXPECTED_EXIT:
                case UPGRADE_FAILED:
                case PLUGIN_UPGRADE_FAILED:
                case WALLPAPER_COMMON_ERROR:
                case WALLPAPER_NOT_FOUND:
                case WALLPAPER_PLAY_ERROR:
                case WALLPAPER_EXIT_ERROR:
                case PLUGIN_NOT_FOUND:
                case WALLPAPER_NOT_ALLOWED:
                case WALLPAPER_COUNTDOWN_OVER:
                case WORKERW_ERROR:
                case MUSIC_PLAYER_UNEXPECTED_EXIT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// User-facing failures such as network, download, format and RPC problems; none of these
        /// names appears in NeedBackendPost.
        /// </summary>
        public static bool NeedUIPost(this ErrorCode code)
        {
            switch (code)
            {
                case NETWORK_ERROR:
                case FILE_INFO_INVALID:
                case EMPTY_KEY:
                case NOT_OBTAINABLE:
                case SERVICE_NOT_AVAILABLE:
                case FORMAT_NOT_SUPPORT:
                case EXTRACT_FAIL:
                case PLAYER_VERSION_INCOMPATIBLE:
                case VULKAN_VERSION_INCOMPATIBLE:
                case EVSARIA_UI_WALLPAPER_NOT_FOUND:
                case DOWNLOAD_FAILED:
                case FILE_MOVE_ERROR:
                case WALLPAPER_LIMIT_REACHED:
                case EVSARIA_UI_RPC_IS_NULL:
                case EVSARIA_UI_RPC_IS_TIMEOUT:
                case EVSARIA_UI_EXCEPTION:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Five codes return true, covering engine connection or open failures, desktop or WorkerW
        /// setup problems and an invalid wallpaper directory.
        /// </summary>
        public static bool NeedRetry(this ErrorCode code)
        {
            switch (code)
            {
                case ENGINE_NOT_CONNECT_ON_OPEN:
                case SET_DESKTOP_ERROR:
                case WORKERW_ZERO:
                case ENGINE_WALLPAPER_OPEN_EXCEPTION:
                case INVALID_WALLPAPER_DIRECTORY:
                    return true;
                // These two are listed only to record why they are not retried; they fall through
                // to the default false.
                case WALLPAPER_FORMAT_ERROR: // 因为音量变化音频截取失效导致的toml无法加载的场景，引擎会自己处理成功
                case WALLPAPER_SHOWASYNC_EXCEPTION: // 这里引擎会判断id，如果和当前壁纸id一致则会进行忽略，这是设计保证
                default:
                    return false;
            }
        }
    }
}
