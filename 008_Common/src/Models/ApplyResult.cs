/*
 * Builds the result that an apply operation hands back: a success flag, an error code, a numeric
 * level, a display message, optional extra data and an ApplyedInformation payload. MakeSuccess
 * gives a bare success result. Both MakeInformation overloads end in the three-argument one, which
 * picks a default message and level from the code and lets a caller's message replace the text.
 * Success is derived from the code rather than passed in, so it cannot disagree with ErrorType.
 */
using Common.Extensions;
using Common.Rpc.Models;
using static Common.Models.ErrorCode;

namespace Common.Models
{
    public class ApplyResult
    {
        private bool success;

        public bool Success { get => success; set => success = value; }

        private Common.Models.ErrorCode errorType;

        public Common.Models.ErrorCode ErrorType { get => errorType; set => errorType = value; }

        private int errorLevel;

        public int ErrorLevel { get => errorLevel; set => errorLevel = value; }

        private string errMsg;

        public string ErrMsg { get => errMsg; set => errMsg = value; }

        private string errData;

        public string ErrData { get => errData; set => errData = value; }

        private Common.Rpc.Models.ApplyedInformation applyed;

        public Common.Rpc.Models.ApplyedInformation Applyed { get => applyed; set => applyed = value; }

        /// <summary>
        /// Only Success is set; ErrMsg and ErrData stay null, ErrorLevel stays 0 and ErrorType
        /// keeps the enum's default value.
        /// </summary>
        public static ApplyResult MakeSuccess()
        {
            return new ApplyResult { Success = true };
        }

        /// <summary>
        /// Passes null as the message, so the result keeps the default text chosen for the code.
        /// </summary>
        public static ApplyResult MakeInformation(ErrorCode errCode, ApplyedInformation applyed = null)
        {
            return MakeInformation(errCode, null, applyed);
        }

        public static ApplyResult MakeInformation(ErrorCode errCode, string msg, ApplyedInformation applyed = null)
        {
            var str = "Unknown error";
            var level = 0;

            // Each case sets a level from 0 to 3 and may replace the "Unknown error" text;
            // unlisted codes fall to default with level 3 and keep that text.
            switch (errCode)
            {
                case SUCCESS:
                    str = "Successfully";
                    level = 1;
                    break;
                case NETWORK_ERROR:
                    str = "An unexpected network error occurs. Please check your network status.";
                    level = 3;
                    break;
                // These codes get level 0 and keep "Unknown error" unless the caller supplies a
                // message.
                case NOT_LOGIN:
                case CANCELED:
                case FILE_INFO_INVALID:
                case EMPTY_KEY:
                case STILL_DOWNLOADING:
                case FORMAT_NOT_SUPPORT:
                case EXTRACT_FAIL:
                case APPLY_INPROGRESS:
                case PLAYER_VERSION_INCOMPATIBLE:
                case DOWNLOADING_ABORT:
                case ONLY_SHOW_PROPERTY:
                case WALLPAPER_LIMIT_REACHED:
                    level = 0;
                    break;
                case SERVICE_NOT_AVAILABLE:
                    str = "Wallpaper engine service is not running.";
                    level = 2;
                    break;
                case TOKEN_GOT_FAILED:
                    str = "Login failed.";
                    level = 3;
                    break;
                case INVALID_WALLPAPER_DIRECTORY:
                    str = "Invalid wallpaper directory, please unsubscribe and resubscribe.";
                    level = 3;
                    break;
                case AUTH_FAILED:
                    str = "Sign in failed.";
                    level = 3;
                    break;
                default:
                    level = 3;
                    break;
            }

            // 有自定义的消息时使用自定义的消息
            if (!msg.IsNullOrEmpty())
            {
                str = msg;
            }

            // Example: MakeInformation(AUTH_FAILED, "Expired") yields Success false, level 3 and
            // ErrMsg "Expired", because the non-empty message replaced "Sign in failed.".
            return new ApplyResult
            {
                Success = errCode == ErrorCode.SUCCESS,
                ErrorType = errCode,
                Applyed = applyed,
                ErrMsg = str,
                ErrorLevel = level

            };
        }
    }
}
