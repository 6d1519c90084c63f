namespace ElbeLix.Services.ShareRecord;

/// <summary>
/// 动态壁纸分享录制错误码（70001-70020）。
/// </summary>
public enum ShareRecordErrorCode
{
    // ===== 准备阶段 =====

    /// <summary>准备阶段 - 当前壁纸类型不支持录制</summary>
    PrepareUnsupportedWallpaperType = 70001,

    /// <summary>准备阶段 - CLI 缺失或损坏</summary>
    PrepareCliMissing = 70002,

    /// <summary>准备阶段 - 网络错误</summary>
    PrepareNetworkError = 70003,

    /// <summary>准备阶段 - IO 错误</summary>
    PrepareIoError = 70004,

    /// <summary>准备阶段 - 结束卡渲染失败</summary>
    PrepareEndcardRenderFailed = 70005,

    // ===== 兜底（冲突/取消/异常）=====

    /// <summary>用户在冲突弹窗中选择「取消」</summary>
    ConflictUserCanceled = 70006,

    /// <summary>兜底 - CLI 进程非零退出</summary>
    CliExitNonZero = 70007,

    // ===== 录制阶段 =====

    /// <summary>兜底 - 未知错误</summary>
    RecordUnknown = 70008,

    /// <summary>录制阶段 - 资源缺失</summary>
    RecordResourceMissing = 70009,

    /// <summary>录制阶段 - 引擎 RPC 调用异常</summary>
    RecordEngineRpcFailed = 70010,

    /// <summary>录制阶段 - 引擎 RPC 返回 false</summary>
    RecordEngineRpcReturnFalse = 70011,

    /// <summary>录制阶段 - 超时</summary>
    RecordTimeout = 70012,

    /// <summary>录制阶段 - 网络错误</summary>
    RecordNetworkError = 70013,

    /// <summary>清理阶段 - 超时</summary>
    CleanupTimeout = 70014,

    /// <summary>准备阶段 - 当前为图片模式</summary>
    PrepareImageMode = 70015,

    /// <summary>准备阶段 - 当前无壁纸配置</summary>
    PrepareNoWallpaper = 70016,

    /// <summary>准备阶段 - 磁盘空间不足</summary>
    PrepareDiskFull = 70017,

    /// <summary>准备阶段 - 当前为原生壁纸类型</summary>
    PrepareNativeWallpaper = 70018,

    /// <summary>准备阶段 - 设备忙</summary>
    PrepareBusy = 70020,
}
