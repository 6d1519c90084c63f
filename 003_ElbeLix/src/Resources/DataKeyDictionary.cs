namespace ElbeLix;

/// <summary>
/// Hidden-string table DataKeyDictionary. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable.
/// </summary>
internal static class DataKeyDictionary
{
    public const string OFF_LOWERCASE = "DataKeyDictionary.OFF_LOWERCASE";

    public const string ON = "DataKeyDictionary.ON";

    public const string SS_GAME_LOGIN_ID = "DataKeyDictionary.SS_GAME_LOGIN_ID";

    public const string SWITCH = "DataKeyDictionary.SWITCH";

    public const string WIDGET = "DataKeyDictionary.WIDGET";
}
