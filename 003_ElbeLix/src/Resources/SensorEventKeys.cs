namespace ElbeLix;

/// <summary>
/// Hidden-string table SensorEventKeys. Each accessor reads its cache slot and, when empty, loads its entry from the
/// table's data. The data is not part of this source, so a load yields a placeholder made from the
/// accessor's own name; values stay distinct and stable.
/// </summary>
internal static class SensorEventKeys
{
    private static readonly string[] StringCache = new string[4];

    public static string EngineFoundNewVersion => StringCache[0] ?? LoadString(0, "EngineFoundNewVersion");

    public static string EngineVersionApplyCompleted => StringCache[1] ?? LoadString(1, "EngineVersionApplyCompleted");

    public static string EngineVersionDownloadCompleted => StringCache[2] ?? LoadString(2, "EngineVersionDownloadCompleted");

    public static string EngineVersionDownloadFailed => StringCache[3] ?? LoadString(3, "EngineVersionDownloadFailed");

    private static string LoadString(int index, string name)
    {
        string value = "SensorEventKeys." + name;
        StringCache[index] = value;
        return value;
    }
}
