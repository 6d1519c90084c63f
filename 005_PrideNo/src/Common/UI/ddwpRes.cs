namespace Common.UI
{
    /// <summary>
    /// UI texts of the carousel and lock-screen helpers. Their data is not in the repository: each
    /// text is a placeholder made from its own name.
    /// </summary>
    internal static class ddwpRes
    {
        public const string CarouselViewModel_Unknown = "ddwpRes.CarouselViewModel_Unknown";
        public const string LockScreen_Error1 = "ddwpRes.LockScreen_Error1";
        public const string LockScreen_Error2 = "ddwpRes.LockScreen_Error2";
        public const string LockScreen_Error3 = "ddwpRes.LockScreen_Error3";
    }
}
