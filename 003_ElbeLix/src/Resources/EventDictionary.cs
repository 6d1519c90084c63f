namespace ElbeLix;

/// <summary>
/// Hidden-string table EventDictionary. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable.
/// </summary>
internal static class EventDictionary
{
    public const string MACHINE_KEYWORD_CLICK = "EventDictionary.MACHINE_KEYWORD_CLICK";

    public const string MUTE_SYSTEM_TRAY_CLICK = "EventDictionary.MUTE_SYSTEM_TRAY_CLICK";

    public const string QUIT_SYSTEM_TRAY_CLICK = "EventDictionary.QUIT_SYSTEM_TRAY_CLICK";

    public const string SETTINGS_CLICK = "EventDictionary.SETTINGS_CLICK";

    public const string SYSTEM_TRAY_GAME_LOGIN_CLICK = "EventDictionary.SYSTEM_TRAY_GAME_LOGIN_CLICK";
}
