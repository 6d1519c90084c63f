namespace PrideNo.Gui.ViewModels;

/// <summary>
/// Remote-setting keys: the visitor login switch (UserViewModel, App.LifeCycle; group
/// GROUP_CONFIG_MAIN_DOMAIN).
/// </summary>
internal static class LogicSettingKV
{
    public const string ENABLE_VISITOR = "visitor_enable";
}
