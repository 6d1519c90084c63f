namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the analytics property names of a content click (GuestProductionViewModel). The table's data is not in the repository: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class ReportKeys
{
    private static readonly string[] cell = new string[3];

    private static string Load(int index, string key)
    {
        string value = "ReportKeys." + key;
        cell[index] = value;
        return value;
    }

    public static string ContentTag => cell[0] ?? Load(0, nameof(ContentTag));
    public static string ContentHotScore => cell[1] ?? Load(1, nameof(ContentHotScore));
    public static string ContentPosition => cell[2] ?? Load(2, nameof(ContentPosition));
}
