namespace ElbeLix;

/// <summary>
/// Hidden-string table WrLangKeys. Each accessor reads its cache slot and, when empty, loads its entry from the
/// table's data. The data is not part of this source, so a load yields a placeholder made from the
/// accessor's own name; values stay distinct and stable.
/// </summary>
internal static class WrLangKeys
{
    private static readonly string[] StringCache = new string[1];

    public static class WrRpcServiceCloseWallpaper01
    {
        public static string Text => StringCache[0] ?? LoadString(0, "WrRpcServiceCloseWallpaper01.Text");
    }

    private static string LoadString(int index, string name)
    {
        string value = "WrLangKeys." + name;
        StringCache[index] = value;
        return value;
    }
}
