namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Holds <see cref="UiRes"/>, the detail view's hidden UI strings as its apply steps name them
/// (<c>Self.UiRes.X</c>, WallpaperDetailViewModel.SetWallpaper).
/// </summary>
internal static class Self
{
    /// <summary>
    /// The table's data is not in the repository: each entry reads its cache slot and otherwise
    /// loads itself, which, with no data present, is a placeholder made from the entry's own name.
    /// </summary>
    internal static class UiRes
    {
        private static readonly string[] cell = new string[7];

        private static string Load(int index, string key)
        {
            string value = "UiRes." + key;
            cell[index] = value;
            return value;
        }

        public static string applyLiveWallPaperOnDesktop => cell[0] ?? Load(0, nameof(applyLiveWallPaperOnDesktop));
        public static string applyWallPaperOnDesktop => cell[1] ?? Load(1, nameof(applyWallPaperOnDesktop));
        public static string downloadingWallpaperIsOntheWay => cell[2] ?? Load(2, nameof(downloadingWallpaperIsOntheWay));
        public static string msg_download_feild => cell[3] ?? Load(3, nameof(msg_download_feild));
        public static string msg_wallpaper_null => cell[4] ?? Load(4, nameof(msg_wallpaper_null));
        public static string msg_wallpaper_off_shelf => cell[5] ?? Load(5, nameof(msg_wallpaper_off_shelf));
        public static string screen_saver_will_try_to_set_after_download => cell[6] ?? Load(6, nameof(screen_saver_will_try_to_set_after_download));
    }
}
