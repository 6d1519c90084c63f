// Hidden-string table Name.腾讯. The table's data is not in the repository: with no data present each
// entry loads as a placeholder made from its own key, so values stay distinct and stable.
namespace 日志系统;

internal static class Name
{
    internal static class 腾讯
    {
        private static readonly string[] StringCache = new string[3];

        public static string IH() => StringCache[0] ?? LoadString(0, "IH");
        public static string cB() => StringCache[1] ?? LoadString(1, "cB");
        public static string cb() => StringCache[2] ?? LoadString(2, "cb");

        private static string LoadString(int index, string key)
        {
            return StringCache[index] = "Name.腾讯." + key;
        }
    }
}
