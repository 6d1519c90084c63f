namespace ElbeLix;

/// <summary>
/// Hidden-string table WPPropKey. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable.
/// </summary>
internal static class WPPropKey
{
    public const string IgnoreTokenCache = "WPPropKey.IgnoreTokenCache";

    public const string IsVisitorChanged = "WPPropKey.IsVisitorChanged";

    public const string UI_USER_ReferenceID = "WPPropKey.UI_USER_ReferenceID";

    public const string UI_UserOrVisitorReferenceID = "WPPropKey.UI_UserOrVisitorReferenceID";
}
