namespace Common.Net;

public static class ServerEnv
{
#if DEBUG
    public static string LOGIC_HOST = "sp.test-service.example";
#else
    public static string LOGIC_HOST = "sp.service.example";
#endif
    public static string LOGIC_API = $"https://{LOGIC_HOST}/api";
    public static string PUSH_SERVER = $"https://push.{LOGIC_HOST}";
}
