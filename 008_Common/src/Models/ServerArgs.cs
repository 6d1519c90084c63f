/*
 * Converts between a parsed command line and the options the server process starts with.
 * FromCmdArgs reads a deep link, a start source and three boolean switches out of a CmdArgs, and
 * ToCommandLineArgs writes a ServerArgs back out as one string. Option names and delimiters come
 * from la.pa calls rather than literals.
 */
using Common.Extensions;
using Common.Models;

namespace Common.Models
{
    public class ServerArgs
    {
        public string DeepLink;
        public string StartFrom;
        public bool Restart;
        public bool LaunchUI;
        public bool NoUI;

        public static ServerArgs FromCmdArgs(Common.Helpers.CmdArgs args)
        {
            ServerArgs serverArgs = new ServerArgs();

            // A null CmdArgs yields an instance with null strings and all switches false, not
            // null.
            if (args == null)
            {
                return serverArgs;
            }

            string dp = args.GetValue(la.pa.cE());
            if (!dp.IsNullOrEmpty())
            {
                serverArgs.DeepLink = dp;
            }

            // An explicit value wins; only when it is empty does the bare la.pa.cF() flag count,
            // and then that flag's own text becomes StartFrom.
            string sf = args.GetValue(la.pa.ce());
            if (!sf.IsNullOrEmpty())
            {
                serverArgs.StartFrom = sf;
            }
            else if (args.HasFlag(la.pa.cF()))
            {
                serverArgs.StartFrom = la.pa.cF();
            }

            if (args.HasFlag(la.pa.cf()))
            {
                serverArgs.Restart = true;
            }

            if (args.HasFlag(la.pa.co()))
            {
                serverArgs.LaunchUI = true;
            }

            if (args.HasFlag(la.pa.cP()))
            {
                serverArgs.NoUI = true;
            }

            return serverArgs;
        }

        /// <summary>
        /// Parts are appended in a fixed order with nothing inserted between them here, and a
        /// switch is written only when true, so an all-default instance gives an empty string.
        /// </summary>
        public static string ToCommandLineArgs(ServerArgs args)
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

            if (args.LaunchUI)
            {
                sb.Append(la.pa.cp());
            }

            if (args.NoUI)
            {
                sb.Append(la.pa.cQ());
            }

            return sb.ToString();
        }
    }
}
