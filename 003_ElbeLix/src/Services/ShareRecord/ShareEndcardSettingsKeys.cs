/*
 * Old remote-config group and key names for the share end card; the Obsolete attribute makes the
 * compiler warn at each use and points to ShareSettingsKeys.
 */
using System;

namespace ElbeLix.Services.ShareRecord;

/// <summary>
/// 分享结束卡远端配置 key 常量。
/// </summary>
[Obsolete("Use ShareSettingsKeys instead. Settings have moved to wallpaper_share group.")]
public static class ShareEndcardSettingsKeys
{
    public const string Group = "share_endcard";

    /// <summary>
    /// LogoImageUrl maps to the key string logo_image, with no url suffix.
    /// </summary>
    public static class Key
    {
        /// <summary>活动图片 URL</summary>
        public const string ActivityImageUrl = "activity_image_url";

        /// <summary>活动文字</summary>
        public const string ActivityText = "activity_text";

        /// <summary>Logo 图片 URL</summary>
        public const string LogoImageUrl = "logo_image";
    }
}
