/*
 * Names the remote settings group wallpaper_share and the keys looked up inside it for share
 * recording: watermark switch and content, live-state image and text, ending image, and a share
 * timeout.
 */
namespace ElbeLix.Services.ShareRecord;

/// <summary>
/// 分享录制相关的远端设置 key 常量。
/// </summary>
public static class ShareSettingsKeys
{
    /// <summary>设置分组</summary>
    public const string Group = "wallpaper_share";

    /// <summary>
    /// The two watermark keys equal those in ShareWatermarkSettingsKeys, so both classes reach the
    /// same settings.
    /// </summary>
    public static class Key
    {
        /// <summary>水印总开关</summary>
        public const string WatermarkSwitch = "watermark_switch";

        /// <summary>水印配置内容</summary>
        public const string WatermarkContent = "watermark_content";

        /// <summary>直播态图片资源</summary>
        public const string ActiveContentImage = "active_content_image";

        /// <summary>直播态编排文本</summary>
        public const string ActiveContentText = "active_content_text";

        /// <summary>结束态资源</summary>
        public const string EndingImage = "ending_image";

        /// <summary>分享耗时上限</summary>
        public const string ShareTimeout = "share_timeout";
    }
}
