namespace ElbeLix.UI.DesktopWidget;

/// <summary>
/// 录制状态机
/// </summary>
public enum ShareRecordingState
{
    /// <summary>闲置</summary>
    Idle,

    /// <summary>录制中</summary>
    Recording,
}
