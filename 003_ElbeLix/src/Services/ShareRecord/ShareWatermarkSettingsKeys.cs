/*
 * Obsolete watermark group and keys; the strings equal ShareSettingsKeys, so old and new callers
 * read the same settings.
 */
using System;

namespace ElbeLix.Services.ShareRecord;

/// <summary>
/// 分享水印远端配置 key 常量。
/// </summary>
[Obsolete("Use ShareSettingsKeys instead.")]
public static class ShareWatermarkSettingsKeys
{
    public const string Group = "wallpaper_share";

    public static class Key
    {
        public const string WatermarkSwitch = "watermark_switch";
        public const string WatermarkContent = "watermark_content";
    }
}
