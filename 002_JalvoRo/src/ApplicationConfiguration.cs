namespace JalvoRo
{
    /// <summary>
    /// The WinForms SDK generates this class only for .NET 6+; on .NET Framework it is written
    /// here with the two settings it applies there (high-DPI mode has no .NET Framework API).
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
