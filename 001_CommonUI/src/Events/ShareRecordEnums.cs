namespace Common.UI.Events
{
    /// <summary>
    /// State of a game-share recording, from preparation to upload.
    /// </summary>
    public enum ShareRecordState
    {
        PreRecording,
        Recording,
        Generated,
        Uploading,
        FailedByGameExit,
    }

    /// <summary>
    /// Stage of a game-share recording that a state change belongs to.
    /// </summary>
    public enum ShareRecordStage
    {
        Record,
        Generate,
        Upload,
    }
}
