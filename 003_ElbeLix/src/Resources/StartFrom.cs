namespace ElbeLix;

/// <summary>
/// Hidden-string table StartFrom. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable.
/// </summary>
internal static class StartFrom
{
    public const string SystemTrayWindow = "StartFrom.SystemTrayWindow";
}
