namespace App.Media;

internal static class Constants
{
    /// <summary>
    /// Session key for SMTC sessions that report no AppUserModelId.
    /// </summary>
    public const string UnknownSession = "unknown";
}
