namespace ElbeLix.Services;

public partial class UpgradeService
{
    /// <summary>
    /// The names UpgradeService reads as Constants.*: the analytics event of an upgrade start and
    /// the helper's default domain map.
    /// </summary>
    private static class Constants
    {
        public static class SensorsEvent
        {
            public const string UpdateBegin = "UpdateBegin";
        }

        public static class Upgrade
        {
            /// <summary>
            /// Sent when the logic settings hold no domain map: an empty JSON object, so the helper
            /// registers no failover domains.
            /// </summary>
            public const string DefaultProcessCommand = "{}";
        }
    }
}
