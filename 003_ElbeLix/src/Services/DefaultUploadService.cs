using Newtonsoft.Json.Linq;
using Serilog;

namespace ElbeLix.Services;

/// <summary>
/// Uploads one file to an upload endpoint with its upload token; the answer's "packId" is the
/// uploaded file's id.
/// </summary>
public class DefaultUploadService
{
    /// <summary>
    /// The uploaded file's id; null when the upload failed.
    /// </summary>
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
            Log.Error(e, "File upload failed: {File}", filePath);
        }

        return null;
    }
}
