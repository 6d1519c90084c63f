using Client.Tests.Common;
using PrideNo.Gui.ViewModels;
using PrideNo.Services;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNo;

/// <summary>
/// App's DefaultUploadService: asks the API server for an upload address and token, then posts the
/// file there.
/// </summary>
public class DefaultUploadServiceTests
{
    [Fact]
    public async Task FileIsPostedWithTheIssuedToken_AndThePackIdReturned()
    {
        // The returned server is kept for its BaseUrl, which becomes the upload address handed out
        // below.
        var server = PrideNoServer.Use();
        var file = Path.Combine(Path.GetTempPath(), "prideno-up-" + Guid.NewGuid().ToString("N") + ".mp4");
        var content = Enumerable.Range(0, 5000).Select(i => (byte)(i % 199)).ToArray();
        await File.WriteAllBytesAsync(file, content);
        byte[] uploaded = null;
        string token = null;
        PrideNoServer.Handler = request =>
        {
            var path = request.Url!.AbsolutePath;
            if (path.EndsWith("/UploadTokens"))
                return LocalHttpServer.Text(200, "{\"upload_url\":\"" + server.BaseUrl + "store\",\"upload_token\":\"up-7\"}");
            if (path.EndsWith("/store"))
            {
                // Captured so the test can check that the post carries the token issued above,
                // up-7.
                token = request.Headers["Upload_Token"];
                using var ms = new MemoryStream();
                request.InputStream.CopyTo(ms);
                uploaded = ms.ToArray();
                return LocalHttpServer.Text(200, "{\"packId\":\"pack-9\"}");
            }
            return PrideNoServer.Default(request);
        };
        try
        {
            var packId = await UiApp.GetService<DefaultUploadService>().UploadFile(file);

            Assert.Equal("pack-9", packId);
            Assert.Equal("up-7", token);
            Assert.Equal(content, uploaded);
        }
        finally
        {
            PrideNoServer.Handler = PrideNoServer.Default;
            File.Delete(file);
        }
    }

    [Fact]
    public async Task RefusedToken_ShowsTheServersMessage_AndGivesNoPackId()
    {
        PrideNoServer.Use();
        PrideNoServer.Handler = request => request.Url!.AbsolutePath.EndsWith("/UploadTokens")
            ? LocalHttpServer.Text(403, "{\"Code\":40301,\"Message\":\"uploads closed\"}")
            : PrideNoServer.Default(request);
        try
        {
            // The path does not exist; the assertions here only concern the refused token request.
            var packId = await UiApp.GetService<DefaultUploadService>().UploadFile("/nonexistent/file.mp4");

            Assert.Null(packId);
            var toast = UiApp.MainToastViewModel;
            // The toast shows the Message from the 403 body, not a generic text.
            Assert.Equal("uploads closed", toast.Message);
            Assert.Equal(ToastViewModel.ToastLevel.Error, toast.Level);
        }
        finally
        {
            PrideNoServer.Handler = PrideNoServer.Default;
        }
    }
}
