namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Hidden strings: the remote-setting key and group of the upload-log-on-apply-failure switch (WallpaperDetailViewModel.DownloadAndExtract). The table's data is not in the repository: each entry reads its
/// cache slot and otherwise loads itself, which, with no data present, is a placeholder made from
/// the entry's own name (distinct and stable).
/// </summary>
internal static class LogicSettingKeys
{
    private static readonly string[] cell = new string[2];

    private static string Load(int index, string key)
    {
        string value = "LogicSettingKeys." + key;
        cell[index] = value;
        return value;
    }

    public static string UploadLogOnApplyFailed => cell[0] ?? Load(0, nameof(UploadLogOnApplyFailed));
    public static string DefaultGroup => cell[1] ?? Load(1, nameof(DefaultGroup));
}
