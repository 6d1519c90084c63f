/*
 * Hands an UPLOAD_LOG push straight to PushMessageHandleService.HandleMessage and watches the
 * local server. The handler asks /UploadTokens for a destination, then uploads to the returned URL
 * with the returned token, which the test captures.
 */
using Client.Tests.Common;
using global::Common.Helpers;
using Newtonsoft.Json;
using PrideNo.Net.Push;
using PrideNo.Services;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNo;

/// <summary>
/// What the app's push handler (PushMessageHandleService, the push client's OpMessageHandler) does
/// with a push the server sends.
/// </summary>
public class PushHandlingTests
{
    [Fact]
    public async Task UploadLogPush_UploadsTheLogsOfItsWindow_WhereTheServerSays()
    {
        var server = PrideNoServer.Use();
        var log = Path.Combine(LogHelper.GetLogDir(), "push-upload-" + Guid.NewGuid().ToString("N") + ".log");
        Directory.CreateDirectory(LogHelper.GetLogDir());
        // A fresh file in the log directory, so the requested window has a log to send.
        File.WriteAllText(log, "a log line");
        // RunContinuationsAsynchronously keeps the test's continuation off the server's request
        // thread inside TrySetResult.
        var uploaded = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        PrideNoServer.Handler = request =>
        {
            var path = request.Url!.AbsolutePath;
            if (path.EndsWith("/UploadTokens"))
                return LocalHttpServer.Text(200, "{\"upload_url\":\"" + server.BaseUrl + "logstore\",\"upload_token\":\"up-log\"}");
            if (!path.EndsWith("/logstore")) return PrideNoServer.Default(request);
            uploaded.TrySetResult(request.Headers["Upload_Token"]);
            return LocalHttpServer.Text(200, "{\"packId\":\"pack-log\"}");
        };
        try
        {
            // The window runs from an hour ago to a minute ahead, covering the file just written.
            var now = DateTimeOffset.Now.ToUnixTimeSeconds();
            UiApp.GetService<PushMessageHandleService>().HandleMessage(PushOperations.UPLOAD_LOG,
                JsonConvert.SerializeObject(new { user_id = "user-log", start_time = now - 3600, end_time = now + 60 }));

            // The upload may finish after HandleMessage returns, so the test waits up to 20 s for
            // the token the server saw.
            Assert.Equal("up-log", await uploaded.Task.WaitAsync(TimeSpan.FromSeconds(20)));
        }
        finally
        {
            PrideNoServer.Handler = PrideNoServer.Default;
            File.Delete(log);
        }
    }
}
