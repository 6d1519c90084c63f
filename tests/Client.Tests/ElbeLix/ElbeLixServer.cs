using System.Net;
using Client.Tests.Common;
using Newtonsoft.Json;

namespace Client.Tests.ElbeLix;

/// <summary>
/// The one local HTTP server the ElbeLix tests point the program's API host at: before the first
/// use of AppEnviroments, the environments settings file selects the custom environment with this
/// server as its logic API. Each test sets the answer it needs; the server stops on its own.
/// </summary>
internal static class ElbeLixServer
{
    private static readonly Lazy<LocalHttpServer> Server = new(Start);

    public static Func<HttpListenerRequest, (int Status, byte[] Body)> Handler { get; set; } =
        _ => LocalHttpServer.Text(404, "{}");

    public static LocalHttpServer Instance => Server.Value;

    private static LocalHttpServer Start()
    {
        var server = new LocalHttpServer(request => Handler(request));
        var path = global::Common.Constants.CommonPaths.EnviromentsPath;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, JsonConvert.SerializeObject(new
        {
            SelectedEnv = "Custom",
            CustomLogicApi = server.BaseUrl,
            CustomLogicPush = "ws://127.0.0.1:" + server.Port + "/"
        }));
        return server;
    }
}
