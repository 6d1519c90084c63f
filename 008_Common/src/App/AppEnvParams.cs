/*
 * Plain holder for one backend environment: a display name, API and push addresses, a feedback
 * address and a release flag, all set by the constructor and kept in public mutable fields.
 */
using Castle.Core.Resource;
using Newtonsoft.Json;

namespace Common.App
{
    public class AppEnvParams
    {
        public string EnvName; 
        public string EnvLogicApi; 
        public string EnvLogicPush;
        public string EnvFeedbackUrl;
        public bool IsRelease;

        public AppEnvParams(string envName, string envLogicApi, string envLogicPush, string feedbackUrl, bool isRelease)
        {
            EnvName = envName;
            EnvLogicApi = envLogicApi;
            EnvLogicPush = envLogicPush;
            EnvFeedbackUrl = feedbackUrl;
            IsRelease = isRelease;
        }
    }
}
