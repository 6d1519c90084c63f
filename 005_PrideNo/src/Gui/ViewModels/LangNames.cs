namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden log texts of the account view model (UserViewModel, imported with using static; also
/// SubMineWallpaperSource). The
/// table's data is not in the repository: each entry reads its cache slot and otherwise loads
/// itself, which, with no data present, is a placeholder made from the entry's own name.
/// </summary>
internal static class LangNames
{
    private static readonly string[] cell = new string[5];

    private static string Load(int index, string key)
    {
        string value = "LangNames." + key;
        cell[index] = value;
        return value;
    }

    public static string DEVICE_TOKEN_UPDATED => cell[0] ?? Load(0, nameof(DEVICE_TOKEN_UPDATED));
    public static string DEVICE_TOKEN_UPDATED_FAILURE => cell[1] ?? Load(1, nameof(DEVICE_TOKEN_UPDATED_FAILURE));
    public static string VISITOR_LOGIN => cell[2] ?? Load(2, nameof(VISITOR_LOGIN));
    public static string Log_JsonStringify_ApplyedInformation_Result => cell[3] ?? Load(3, nameof(Log_JsonStringify_ApplyedInformation_Result));
    public static string Log_ApplyedInformation_Error => cell[4] ?? Load(4, nameof(Log_ApplyedInformation_Error));
}
