using System.Net.Http;
using Newtonsoft.Json.Linq;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// Posts a file to an upload endpoint with its upload token; returns the server's "packId", or
/// null when the upload fails or the answer has none.
/// </summary>
public class DefaultUploadService
{
    public async Task<string> UploadFile(string endPoint, string token, string filePath)
    {
        try
        {
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Upload_Token", token);
            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("*/*");

            using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var content = new StreamContent(fileStream);

            var response = await httpClient.PostAsync(endPoint, content);
            var responseContent = await response.Content.ReadAsStringAsync();

            return JObject.Parse(responseContent)["packId"]?.ToString();
        }
        catch (Exception e)
        {
            Log.Error(e, "Upload of {File} failed", filePath);
        }

        return null;
    }
}
