/*
 * Mutable progress and error record for an engine player upgrade, tracking byte counts, a
 * percentage, the current status and error details, with its two status enums nested inside.
 */
using Newtonsoft.Json;

namespace Common.Models
{
    public class EnginePlayerUpgradeInformation
    {
        public long TotalFileSize;
        public long TotalBytesDownloaded;
        public double ProgressPercentage;
        public EnginePlayerUpgradeStatus UpgradeStatus;
        public int DownloaderCounter;
        public EnginePlayerUpgradeError ErrorType;
        public int ErrorCode;
        public string ErrorMsg;
        public string ErrorPath;
        public string VersionDescription;

        /// <summary>
        /// ErrorType and ErrorPath are not assigned here, so they start as None (the enum's zero
        /// value) and null.
        /// </summary>
        public EnginePlayerUpgradeInformation()
        {
            TotalFileSize = 0;
            TotalBytesDownloaded = 0;
            ProgressPercentage = 0;
            UpgradeStatus = EnginePlayerUpgradeStatus.NoStart;
            DownloaderCounter = 0;
            ErrorCode = 0;
            ErrorMsg = "";
            VersionDescription = "";
        }

        /// <summary>
        /// Returns progress, status, error code and message to the constructor's values, but leaves
        /// DownloaderCounter, ErrorType and ErrorPath as they were.
        /// </summary>
        public void ResetStatus()
        {
            TotalFileSize = 0;
            TotalBytesDownloaded = 0;
            ProgressPercentage = 0;
            UpgradeStatus = EnginePlayerUpgradeStatus.NoStart;
            ErrorCode = 0;
            ErrorMsg = "";
            VersionDescription = "";
        }

        public enum EnginePlayerUpgradeError
        {
            None,
            NetworkError,
            DiskSpaceInsufficient,
            InvalidDownloadUrl,
            InvalidMd5,
            UnauthorizedAccessPath,
            ExtractError,
            SceneRunningError,
            UnknownError,
            Canceled,
            DefenderSandbox,
            FileSystemWatcherPermissions,
            /// <summary>
            /// Unknown is an alias with the same value as UnknownError, so the two compare equal.
            /// </summary>
            Unknown = UnknownError
        }

        public enum EnginePlayerUpgradeStatus
        {
            NoStart,
            InProgress,
            Success,
            Canceled,
            Failed,
            /// <summary>
            /// Upgrading aliases InProgress, so a switch cannot list both as separate cases.
            /// </summary>
            Upgrading = InProgress
        }
    }
}
