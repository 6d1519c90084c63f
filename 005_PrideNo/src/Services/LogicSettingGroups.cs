namespace PrideNo.Services;

/// <summary>
/// Names of the remote logic-setting groups <see cref="LogicSettingService"/> syncs and reads.
/// The group names are the server's; none is in the repository, so each stands as a placeholder
/// made from its own key.
/// </summary>
public static class LogicSettingGroups
{
    public const string GROUP_CONFIG_ACTIVITY_ENTRY = "LogicSettingGroups.GROUP_CONFIG_ACTIVITY_ENTRY";
    public const string GROUP_CONFIG_CDN_SERVER = "LogicSettingGroups.GROUP_CONFIG_CDN_SERVER";
    public const string GROUP_CONFIG_CDN_SERVER_V2 = "LogicSettingGroups.GROUP_CONFIG_CDN_SERVER_V2";
    public const string GROUP_CONFIG_DETECTION = "LogicSettingGroups.GROUP_CONFIG_DETECTION";
    public const string GROUP_CONFIG_GENERIC_APP = "LogicSettingGroups.GROUP_CONFIG_GENERIC_APP";
    public const string GROUP_CONFIG_GENERIC_PAD = "LogicSettingGroups.GROUP_CONFIG_GENERIC_PAD";
    public const string GROUP_CONFIG_LOG_PARSER = "LogicSettingGroups.GROUP_CONFIG_LOG_PARSER";
    public const string GROUP_CONFIG_MAIN_DOMAIN = "LogicSettingGroups.GROUP_CONFIG_MAIN_DOMAIN";
    public const string GROUP_CONFIG_PAD_ROUTE_INTERCEPT = "LogicSettingGroups.GROUP_CONFIG_PAD_ROUTE_INTERCEPT";
    public const string GROUP_CONFIG_PRELOAD_WALLPAPER_ID = "LogicSettingGroups.GROUP_CONFIG_PRELOAD_WALLPAPER_ID";
    public const string GROUP_CONFIG_SCENE_QUALITY = "LogicSettingGroups.GROUP_CONFIG_SCENE_QUALITY";
    public const string GROUP_CONFIG_TRACE_SEND = "LogicSettingGroups.GROUP_CONFIG_TRACE_SEND";
    public const string GROUP_CONFIG_VP_CLOSE_RULES = "LogicSettingGroups.GROUP_CONFIG_VP_CLOSE_RULES";
    public const string GROUP_RULE_RULE_FETCH_THREAD_COUNT = "LogicSettingGroups.GROUP_RULE_RULE_FETCH_THREAD_COUNT";
}
