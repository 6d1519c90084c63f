namespace ElbeLix;

/// <summary>
/// Hidden-string table SystemSettingConst. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable.
/// </summary>
internal static class SystemSettingConst
{
    public static class Client_Status
    {
        public const string ClientStatusClassName = "SystemSettingConst.Client_Status.ClientStatusClassName";

        public const string ProcessRestartCount = "SystemSettingConst.Client_Status.ProcessRestartCount";
    }
}
