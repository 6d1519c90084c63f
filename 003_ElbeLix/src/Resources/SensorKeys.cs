namespace ElbeLix;

/// <summary>
/// Hidden-string table SensorKeys. Each accessor reads its cache slot and, when empty, loads its entry from the
/// table's data. The data is not part of this source, so a load yields a placeholder made from the
/// accessor's own name; values stay distinct and stable.
/// </summary>
internal static class SensorKeys
{
    private static readonly string[] StringCache = new string[6];

    public static string CacheDir => StringCache[0] ?? LoadString(0, "CacheDir");

    public static string CacheDirFree => StringCache[1] ?? LoadString(1, "CacheDirFree");

    public static string ProgrDir => StringCache[2] ?? LoadString(2, "ProgrDir");

    public static string ProgrDirFree => StringCache[3] ?? LoadString(3, "ProgrDirFree");

    public static string Reason => StringCache[4] ?? LoadString(4, "Reason");

    public static string Version => StringCache[5] ?? LoadString(5, "Version");

    private static string LoadString(int index, string name)
    {
        string value = "SensorKeys." + name;
        StringCache[index] = value;
        return value;
    }
}
