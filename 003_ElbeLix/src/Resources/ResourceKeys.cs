namespace ElbeLix;

/// <summary>
/// Hidden-string table ResourceKeys. Each accessor reads its cache slot and, when empty, loads its entry from the
/// table's data. The data is not part of this source, so a load yields a placeholder made from the
/// accessor's own name; values stay distinct and stable.
/// </summary>
internal static class ResourceKeys
{
    private static readonly string[] StringCache = new string[2];

    public static string Silentupgrade_Apply_Failed => StringCache[0] ?? LoadString(0, "Silentupgrade_Apply_Failed");

    public static string Silentupgrade_Download_Failed => StringCache[1] ?? LoadString(1, "Silentupgrade_Download_Failed");

    private static string LoadString(int index, string name)
    {
        string value = "ResourceKeys." + name;
        StringCache[index] = value;
        return value;
    }
}
