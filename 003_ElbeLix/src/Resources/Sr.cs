/*
 * Serves the Sr table's named texts through static read-only properties that fill a shared slot
 * array on demand. Each property reads its own fixed slot in StringCache. While that slot is null,
 * the property calls LoadString with its index and its own name, and LoadString builds the text,
 * writes it into the slot and returns it. Later reads return the stored string without another
 * call. No call order is needed: any property may be read first, and reading one never fills
 * another's slot.
 */
namespace ElbeLix;

/// <summary>
/// Hidden-string table Sr. Each accessor reads its cache slot and, when empty, loads its entry from the
/// table's data. The data is not part of this source, so a load yields a placeholder made from the
/// accessor's own name; values stay distinct and stable.
/// </summary>
internal static class Sr
{
    /// <summary>
    /// Holds one slot per accessor, for indexes 0 to 44, so its length of 45 must stay one above
    /// the highest index in use. An accessor given index 45 without a longer array would throw
    /// IndexOutOfRangeException on its first read. The readonly modifier fixes only the array
    /// reference, so LoadString can still write its elements.
    /// </summary>
    private static readonly string[] StringCache = new string[45];

    /// <summary>
    /// The indexes run 0 to 44 in declaration order, one per accessor. If two accessors shared an
    /// index, they would share one slot, so whichever was read first would fix the text both
    /// return.
    /// </summary>
    public static string ArgumentValueEnd => StringCache[0] ?? LoadString(0, "ArgumentValueEnd");

    public static string AttributeLastEngineStartTime => StringCache[1] ?? LoadString(1, "AttributeLastEngineStartTime");

    public static string CheckPowerSavingMode => StringCache[2] ?? LoadString(2, "CheckPowerSavingMode");

    public static string EngineArgument1 => StringCache[3] ?? LoadString(3, "EngineArgument1");

    public static string EngineArgument2 => StringCache[4] ?? LoadString(4, "EngineArgument2");

    public static string EngineArgument3 => StringCache[5] ?? LoadString(5, "EngineArgument3");

    public static string EnginePlayerConnected => StringCache[6] ?? LoadString(6, "EnginePlayerConnected");

    public static string EnginePlayerConnectFailed => StringCache[7] ?? LoadString(7, "EnginePlayerConnectFailed");

    public static string EngineProcessIds => StringCache[8] ?? LoadString(8, "EngineProcessIds");

    public static string EngineProcessName => StringCache[9] ?? LoadString(9, "EngineProcessName");

    public static string EnterPowerSavingKey => StringCache[10] ?? LoadString(10, "EnterPowerSavingKey");

    public static string EnterPowerSavingMode => StringCache[11] ?? LoadString(11, "EnterPowerSavingMode");

    public static string ExceptionRequestPreviousAsync => StringCache[12] ?? LoadString(12, "ExceptionRequestPreviousAsync");

    public static string GuardThreadArgument => StringCache[13] ?? LoadString(13, "GuardThreadArgument");

    public static string LeavePowerSavingKey => StringCache[14] ?? LoadString(14, "LeavePowerSavingKey");

    public static string LeavePowerSavingMode => StringCache[15] ?? LoadString(15, "LeavePowerSavingMode");

    public static string LogicSettingGroup => StringCache[16] ?? LoadString(16, "LogicSettingGroup");

    public static string LogicSettingLogGroup => StringCache[17] ?? LoadString(17, "LogicSettingLogGroup");

    public static string OptimizeLevelArgument => StringCache[18] ?? LoadString(18, "OptimizeLevelArgument");

    public static string PowerSavingArgument => StringCache[19] ?? LoadString(19, "PowerSavingArgument");

    public static string PowerSavingEnabledKey => StringCache[20] ?? LoadString(20, "PowerSavingEnabledKey");

    public static string PowerSavingStateKey => StringCache[21] ?? LoadString(21, "PowerSavingStateKey");

    public static string ReportEnvironmentSkipped => StringCache[22] ?? LoadString(22, "ReportEnvironmentSkipped");

    public static string ReportEnvironmentStart => StringCache[23] ?? LoadString(23, "ReportEnvironmentStart");

    public static string RpcSceneEngine => StringCache[24] ?? LoadString(24, "RpcSceneEngine");

    public static string StopScreenRecordingFailed => StringCache[25] ?? LoadString(25, "StopScreenRecordingFailed");

    public static string StopScreenRecordingNoEngine => StringCache[26] ?? LoadString(26, "StopScreenRecordingNoEngine");

    public static string StopScreenRecordingResult => StringCache[27] ?? LoadString(27, "StopScreenRecordingResult");

    public static string StopScreenRecordingStart => StringCache[28] ?? LoadString(28, "StopScreenRecordingStart");

    /// <summary>
    /// For example, the first read here finds slot 29 null, calls LoadString(29, "StringDiv") and
    /// gets "Sr.StringDiv", which stays in slot 29 for every later read.
    /// </summary>
    public static string StringDiv => StringCache[29] ?? LoadString(29, "StringDiv");

    public static string TrackEventClose => StringCache[30] ?? LoadString(30, "TrackEventClose");

    public static string TrackKeyEngineStartMode => StringCache[31] ?? LoadString(31, "TrackKeyEngineStartMode");

    public static string TrackKeyOpenTiming => StringCache[32] ?? LoadString(32, "TrackKeyOpenTiming");

    public static string TrackKeyProgramOnSsd => StringCache[33] ?? LoadString(33, "TrackKeyProgramOnSsd");

    public static string TrackKeySaveDirOnSsd => StringCache[34] ?? LoadString(34, "TrackKeySaveDirOnSsd");

    public static string TrackKeySpan => StringCache[35] ?? LoadString(35, "TrackKeySpan");

    public static string UploadLogThresholdKey => StringCache[36] ?? LoadString(36, "UploadLogThresholdKey");

    public static string UploadUserLogDisabled => StringCache[37] ?? LoadString(37, "UploadUserLogDisabled");

    public static string UploadUserLogEnabledKey => StringCache[38] ?? LoadString(38, "UploadUserLogEnabledKey");

    public static string UploadUserLogResult => StringCache[39] ?? LoadString(39, "UploadUserLogResult");

    public static string UploadUserLogStart => StringCache[40] ?? LoadString(40, "UploadUserLogStart");

    public static string UploadUserLogTooOften => StringCache[41] ?? LoadString(41, "UploadUserLogTooOften");

    public static string UserIdArgument => StringCache[42] ?? LoadString(42, "UserIdArgument");

    public static string ZeroCopyArgument => StringCache[43] ?? LoadString(43, "ZeroCopyArgument");

    /// <summary>
    /// Slot 44 is the highest index in use, which sets the array length of 45.
    /// </summary>
    public static string ZeroCopyArgumentEnd => StringCache[44] ?? LoadString(44, "ZeroCopyArgumentEnd");

    /// <summary>
    /// Always returns a non-null string, because concatenating the prefix with a string never
    /// yields null, so once a slot is written the ?? in its accessor keeps skipping this method.
    /// Two threads that read an empty slot at once may both get here; each builds an equal string,
    /// and the later write replaces the earlier.
    /// </summary>
    private static string LoadString(int index, string name)
    {
        string value = "Sr." + name;
        StringCache[index] = value;
        return value;
    }
}
