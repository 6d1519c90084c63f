namespace PrideNo.Helpers
{
    // Hidden analytics event names (WallpaperDetailViewModel.StartDownload); the text is not in the
    // repository: a placeholder made from the entry's name, as in ConstantTables.
    internal static class SensorsEvent
    {
        public const string Wallpaper_Download_fail = "SensorsEvent.Wallpaper_Download_fail";
    }
}
