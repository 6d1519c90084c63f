namespace PrideNo.Net.Push
{
    /// <summary>
    /// 推送消息类型
    /// </summary>
    public static class PushOperations
    {
        /// <summary>
        /// 操作反馈
        /// </summary>
        public const string RESULT = "result";
        /// <summary>
        /// The string value, not the constant name, identifies each push type; HARMONIZATION's
        /// value is longer than its name.
        /// </summary>
        public const string AUTH = "auth";
        public const string ERROR = "error";

        /// <summary>
        /// 订单付款成功通知
        /// </summary>
        public const string ORDER_PAID = "order_paid";
        public const string UPLOAD_LOG = "upload_log";
        public const string STATIC_COVER_READY = "static_cover_ready";
        /// <summary>
        /// 壁纸 harmonization 处理结果
        /// </summary>
        public const string HARMONIZATION = "wallpaper_harmonization_result";
    }
}
