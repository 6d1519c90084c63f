/*
 * Chooses which backend environment the app talks to and hands out that environment's addresses. A
 * fixed table maps each environment key to its parameters. Every getter first calls
 * LoadEnviroments, which runs once per process. In production it picks Release; otherwise it reads
 * the selected key, custom addresses and virtual host from a JSON-backed Config.Net record,
 * holding a file mutex while it does so. The setters write to that record, which exists only after
 * a non-production load.
 */
using Common.Extensions;
using Common.Interface;
using Common.Utils;
using Config.Net;
using Serilog;
using Serilog.Sinks.File;

namespace Common.App
{
    public static class AppEnviroments
    {
        /// <summary>
        /// The same path names both the JSON file and the global mutex that guards reading it.
        /// </summary>
        private static string mEnviromentPath = Constants.CommonPaths.EnviromentsPath;

        /// <summary>
        /// The Custom entry here is only a placeholder. LoadEnviroments replaces it with the
        /// record's addresses when Custom is the selected key.
        /// </summary>
        private static Dictionary<AppEnvEnum, AppEnvParams> mEnviroments = new()
        {
            { AppEnvEnum.Release, new AppEnvParams("生产环境", "https://app-api.example/graphql", "wss://app-api.example/sub", "https://feedback.example/feedback", true) },
            { AppEnvEnum.Staging01, new AppEnvParams("预发布01", "https://app-staging-api.example/graphql", "wss://app-staging-api.example/sub", "https://feedback.example/feedback/staging", false) },
            { AppEnvEnum.Staging02, new AppEnvParams("预发布02", "https://app-staging02-api.example/graphql", "wss://app-staging02-api.example/sub", "https://feedback.example/feedback/staging", false) },
            { AppEnvEnum.Staging03, new AppEnvParams("预发布03", "https://app-staging03-api.example/graphql", "wss://app-staging03-api.example/sub", "https://feedback.example/feedback/staging", false) },
            { AppEnvEnum.Develop, new AppEnvParams("开发环境", "http://10.0.1.30:3000/graphql", "ws://10.0.1.30:3000/sub", "https://feedback.example/feedback/staging", false) },
            { AppEnvEnum.Preview, new AppEnvParams("体验版", "https://app-preview-api.example/graphql", "wss://app-preview-api.example/sub", "https://feedback.example/feedback", false) },
            { AppEnvEnum.Custom, new AppEnvParams("自定义", "https://app-api.example/graphql", "wss://app-api.example/sub", "https://feedback.example/feedback", false) }
        };
        /// <summary>
        /// Stays Release in production, because the record is never read there.
        /// </summary>
        private static AppEnvEnum mSelectedEnv = AppEnvEnum.Release;
        private static IEnviromentRecords? mEnvRecords;
        /// <summary>
        /// Once this is true, later calls return at once, so edits to the file after the first load
        /// are not picked up by this process.
        /// </summary>
        private static bool isLoaded = false;

        public static void LoadEnviroments()
        {
            if (isLoaded)
                return;

            if (RuntimeUtils.IsProduction())
            {
                mSelectedEnv = AppEnvEnum.Release;
            }
            else
            {
                // The mutex is held only while the record is built, not while its values are read
                // afterwards.
                using (new Helpers.GlobalFileMutex(mEnviromentPath))
                {
                    mEnvRecords = new ConfigurationBuilder<IEnviromentRecords>()
                        .UseJsonFile(mEnviromentPath)
                        .Build();
                }

                mSelectedEnv = mEnvRecords.SelectedEnv.ParseToEnum(AppEnvEnum.Staging01);
                // The rebuilt Custom entry takes its API and push addresses from the record, but
                // its feedback address and IsRelease flag are fixed values.
                if (mSelectedEnv == AppEnvEnum.Custom)
                {
                    mEnviroments[AppEnvEnum.Custom] = new AppEnvParams("自定义", mEnvRecords.CustomLogicApi, mEnvRecords.CustomLogicPush, "https://feedback.example/feedback", false);
                }

                // The virtual host is applied only when the record holds a non-blank value.
                if (!string.IsNullOrWhiteSpace(mEnvRecords.CustomVirtualHost))
                {
                    Common.Constants.SetWebviewVirtualHost(mEnvRecords.CustomVirtualHost);
                }
            }

            isLoaded = true;
        }

        public static string LogicApi 
        {
            get 
            {
                LoadEnviroments();
                // If the selected key has no table entry, for example an integer cast to the enum
                // that is not in the table, the Release entry is used. The other getters fall back
                // the same way.
                return mEnviroments.GetValueOrDefault(mSelectedEnv, mEnviroments[AppEnvEnum.Release]).EnvLogicApi; 
            }
        }

        public static string LogicPush 
        {
            get 
            {
                LoadEnviroments();
                return mEnviroments.GetValueOrDefault(mSelectedEnv, mEnviroments[AppEnvEnum.Release]).EnvLogicPush;
            }
        }

        public static string FeedbackUrl 
        { 
            get 
            {
                LoadEnviroments();
                return mEnviroments.GetValueOrDefault(mSelectedEnv, mEnviroments[AppEnvEnum.Release]).EnvFeedbackUrl;
            } 
        }

        public static bool IsRelease
        {
            get
            {
                LoadEnviroments();
                return mEnviroments.GetValueOrDefault(mSelectedEnv, mEnviroments[AppEnvEnum.Release]).IsRelease;
            }
        }

        public static int CurrentIndex
        {
            get
            {
                LoadEnviroments();
                // Returns the enum's numeric value, not an index into EnvParams.
                return (int)mSelectedEnv;
            }
        }

        public static string CustomVirtualHost
        {
            get
            {
                LoadEnviroments();
                // Returns an empty string in production, or whenever the record was never built.
                return mEnvRecords?.CustomVirtualHost ?? string.Empty;
            }
        }

        public static string GetCurrentEnvName()
        {
            LoadEnviroments();
            // Unlike the other getters, this uses the indexer, so a key missing from the table
            // throws KeyNotFoundException instead of falling back to Release.
            return mEnviroments[mSelectedEnv].EnvName;
        }

        public static void SetEnv(AppEnvEnum key)
        {
            // Does not call LoadEnviroments. mEnvRecords must already be set, which happens only
            // after a non-production load.
            mSelectedEnv = key;
            mEnvRecords!.SelectedEnv = mSelectedEnv.ToString();
        }

        public static void SetCustomEnv(AppEnvParams param)
        {
            // Only the record changes. mSelectedEnv and the Custom table entry stay as they are
            // until the next load, and the feedback address and IsRelease in param are ignored.
            mEnvRecords!.SelectedEnv = AppEnvEnum.Custom.ToString();
            mEnvRecords!.CustomLogicApi = param.EnvLogicApi;
            mEnvRecords!.CustomLogicPush = param.EnvLogicPush;
        }

        public static void SetCustomVirtualHost(string host)
        {
            if (RuntimeUtils.IsProduction())
                return;
            // A null host is stored as empty, but it is passed unchanged to SetWebviewVirtualHost.
            mEnvRecords!.CustomVirtualHost = host ?? string.Empty;
            Common.Constants.SetWebviewVirtualHost(host);
        }

        public static List<AppEnvParams> EnvParams
        {
            get 
            {
                LoadEnviroments();
                // Returns a new list on each call. The Custom entry in it reflects the record as
                // it was at load time.
                return mEnviroments.Values.ToList(); 
            }
        }
    }
}
