/*

    This file contains constants generated at build-time like Git information, the version, etc.

*/internal class ThisAssembly
{
    /// <summary>
    /// Every value is a compile-time string constant except IsDirty, which is a bool; IsDirtyString
    /// holds the same flag as text.
    /// </summary>
    public static class Git
    {
        public const global::System.String RepositoryUrl = "https://git.example/team/app.git";
        public const global::System.String Branch = "HEAD";
        public const global::System.String Commit = "55bef292c";
        public const global::System.Boolean IsDirty = true;
        public const global::System.String IsDirtyString = "true";
        public const global::System.String Sha = "55bef292cdb190a9164978fe5950d626ce1f8be9";
        public const global::System.String CommitDate = "2026-09-17T20:09:45+08:00";
        public const global::System.String Commits = "13";
        public const global::System.String Tag = "wallpaper-V1.3.22-13-g55bef292c";
        public const global::System.String BaseTag = "wallpaper-V1.3.22";

        /// <summary>
        /// BaseVersion and SemVer share the same Major and Minor; SemVer.Patch holds the same
        /// number as Commits.
        /// </summary>
        public static class BaseVersion
        {
            public const global::System.String Major = "3";
            public const global::System.String Minor = "22";
            public const global::System.String Patch = "0";
        }

        public static class SemVer
        {
            public const global::System.String Major = "3";
            public const global::System.String Minor = "22";
            public const global::System.String Patch = "13";
            /// <summary>
            /// Label and DashLabel are both empty, so there is no pre-release suffix for SemVer
            /// here.
            /// </summary>
            public const global::System.String Label = "";
            public const global::System.String DashLabel = "";
            public const global::System.String Source = "Tag";
        }
    }
}
