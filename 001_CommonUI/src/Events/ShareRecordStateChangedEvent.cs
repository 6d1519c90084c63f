/*
 * Collects a share recording's session, state, stage, output and wallpaper details in freely
 * settable properties. Progress and ErrorCode are nullable, so null marks a value that was not
 * given.
 */
using System;

namespace Common.UI.Events
{
    public class ShareRecordStateChangedEvent
    {
        public string SessionId { get; set; }
        public ShareRecordState State { get; set; }
        public ShareRecordStage Stage { get; set; }
        public string WallpaperId { get; set; }
        public int? Progress { get; set; }
        public string OutputPath { get; set; }
        /// <summary>
        /// Being nullable, a missing error stays distinguishable from any numeric code, zero
        /// included.
        /// </summary>
        public int? ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string UserNickname { get; set; }
        public string WallpaperTitle { get; set; }
        public string WallpaperName { get; set; }
        public string GameId { get; set; }
        public bool IsVideoWallpaper { get; set; }
    }
}
