namespace PrideNo.Gui.ViewModels;

/// <summary>
/// The login view's hidden UI strings (UserLoginViewModel). The table's data is not in the first
/// commit: each entry reads its cache slot and otherwise loads itself, which, with no data
/// present, is a placeholder made from the entry's own name (distinct and stable).
/// </summary>
internal static class Locales
{
    private static readonly string[] cell = new string[4];

    private static string Load(int index, string key)
    {
        string value = "Locales." + key;
        cell[index] = value;
        return value;
    }

    public static string Chinaction_Code => cell[0] ?? Load(0, nameof(Chinaction_Code));
    public static string Resent_Seconds_Button => cell[1] ?? Load(1, nameof(Resent_Seconds_Button));
    public static string Seconds_Suffix => cell[2] ?? Load(2, nameof(Seconds_Suffix));
    public static string Resent_Verification_Button => cell[3] ?? Load(3, nameof(Resent_Verification_Button));
}
