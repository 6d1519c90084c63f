/*
 * Holds four settable strings with no checks or defaults, so unset ones stay null.
 */
namespace Common.Helpers;

public class SentryInitParams
{
    public string Dsn { get; set; }
    public string DataBasePath { get; set; }
    public string Release { get; set; }
    public string Enviroment { get; set; }
}
