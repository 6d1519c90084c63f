/*
 * Holds two models: PageStack, a JSON-serialisable navigation history of the current page plus
 * back and forward page lists, and AppArgs, which converts command-line options for the app
 * process the way ServerArgs does for the server. AppArgs shares the deep link, start source and
 * restart handling and has a Preload switch in place of LaunchUI and NoUI.
 */
using Common.Extensions;
using Common.Models;

namespace Common.UI.Models
{
    public class PageStack
    {
        [Newtonsoft.Json.JsonProperty("current_page")]
        public string CurrentPage;

        [Newtonsoft.Json.JsonProperty("back_pages")]
        public System.Collections.Generic.List<string> BackPages;

        [Newtonsoft.Json.JsonProperty("forward_pages")]
        public System.Collections.Generic.List<string> ForwardPages;

        /// <summary>
        /// Starts with an empty page name and empty lists so a new instance can be used without
        /// null checks.
        /// </summary>
        public PageStack()
        {
            this.CurrentPage = "";
            this.BackPages = new System.Collections.Generic.List<string>();
            this.ForwardPages = new System.Collections.Generic.List<string>();
        }
    }
}

namespace Common.Models
{
    public class AppArgs
    {
        public string DeepLink;
        public string StartFrom;
        public bool Restart;
        public bool Preload;

        /// <summary>
        /// A null CmdArgs returns an all-default instance; StartFrom prefers the explicit value and
        /// falls back to the la.pa.cF() flag's text.
        /// </summary>
        public static AppArgs FromCmgArgs(Common.Helpers.CmdArgs args)
        {
            AppArgs appArgs = new AppArgs();

            if (args == null)
            {
                return appArgs;
            }

            string dp = args.GetValue(la.pa.cE());
            if (!dp.IsNullOrEmpty())
            {
                appArgs.DeepLink = dp;
            }

            string sf = args.GetValue(la.pa.ce());
            if (!sf.IsNullOrEmpty())
            {
                appArgs.StartFrom = sf;
            }
            else if (args.HasFlag(la.pa.cF()))
            {
                appArgs.StartFrom = la.pa.cF();
            }

            if (args.HasFlag(la.pa.cf()))
            {
                appArgs.Restart = true;
            }

            if (args.HasFlag(la.pa.cG()))
            {
                appArgs.Preload = true;
            }

            return appArgs;
        }

        /// <summary>
        /// Same fixed-order concatenation as ServerArgs.ToCommandLineArgs, with the Preload switch
        /// written last; null gives an empty string.
        /// </summary>
        public static string ToCommandLineArgs(AppArgs args)
        {
            if (args == null)
            {
                return "";
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (!args.DeepLink.IsNullOrEmpty())
            {
                sb.Append(la.pa.cg()).Append(la.pa.e()).Append(args.DeepLink).Append(la.pa.cH());
            }

            if (!args.StartFrom.IsNullOrEmpty())
            {
                sb.Append(la.pa.ce()).Append(la.pa.e()).Append(args.StartFrom).Append(la.pa.F());
            }

            if (args.Restart)
            {
                sb.Append(la.pa.ch());
            }

            if (args.Preload)
            {
                sb.Append(la.pa.cI());
            }

            return sb.ToString();
        }
    }
}
