/*
 * Uploads a local file by POSTing its raw bytes with an "Upload_Token" header and returns the
 * "packId" string from the JSON reply. The wallpaper and review methods first ask EngineClient for
 * the upload URL and token. The middle overload takes both from the caller. Every method logs any
 * exception and returns null. A failed token request shows an error toast and also returns null.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Common.Net;
using PrideNo.Helpers;
using PrideNo.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace PrideNo.Services;

public class DefaultUploadService
{
    public async Task<string> UploadFile(string filePath)
    {
        try
        {
            var client = App.GetService<EngineClient>();
            // Asks for a token scoped by the "wallpaper" and "file" arguments; the reply carries
            // both the target URL and the token used below.
            var tokensResp = await client.PostUploadTokens("wallpaper", "file");

            if (!tokensResp.IsSuccess)
            {
                ToastsHelper.ShowMainError(tokensResp.ErrMsg);
                return null;
            }

            var uploadUrl = tokensResp.Data.UploadUrl;
            var uploadToken = tokensResp.Data.UploadToken;
            
            // A new client is made per call and disposed when the method returns, along with the
            // file stream and content.
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Upload_Token", uploadToken);
            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("*/*");

            // FileShare.ReadWrite lets other handles keep the file open for reading or writing
            // while it is uploaded.
            using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var content = new StreamContent(fileStream);

            // The body is parsed as JSON without checking the HTTP status, so an error page that
            // is not JSON throws and ends in the catch.
            var response = await httpClient.PostAsync(uploadUrl, content);
            var responseContent = await response.Content.ReadAsStringAsync();

            var jsonResponse = JObject.Parse(responseContent);
            // A reply without "packId" yields null, the same result the caller gets on failure.
            var fileId = jsonResponse["packId"]?.ToString();

            return fileId;
        }
        catch (Exception e)
        {
            Log.Error(e, $"文件上传失败");
        }

        return null;
    }

    /// <summary>
    /// Same upload, but the endpoint and token come from the caller instead of EngineClient.
    /// </summary>
    public async Task<string> UploadFile(string endPoint,string token, string filePath)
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

            var jsonResponse = JObject.Parse(responseContent);
            var fileId = jsonResponse["packId"]?.ToString();

            return fileId;
        }
        catch (Exception e)
        {
            Log.Error(e, $"文件上传失败");
        }

        return null;
    }
    
    public async Task<string> ReviewUploadFile(string filePath)
    {
        try
        {
            var client = App.GetService<EngineClient>();
            // Tokens come from the review server endpoint; the rest matches the wallpaper upload.
            var tokensResp = await client.ReivewServerUploadTokens();

            if (!tokensResp.IsSuccess)
            {
                ToastsHelper.ShowMainError(tokensResp.ErrMsg);
                return null;
            }

            var uploadUrl = tokensResp.Data.UploadUrl;
            var uploadToken = tokensResp.Data.UploadToken;
            
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Add("Upload_Token", uploadToken);
            httpClient.DefaultRequestHeaders.Accept.TryParseAdd("*/*");

            using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var content = new StreamContent(fileStream);

            var response = await httpClient.PostAsync(uploadUrl, content);
            var responseContent = await response.Content.ReadAsStringAsync();

            var jsonResponse = JObject.Parse(responseContent);
            // Although stored as fileUrl, the value is read from the same "packId" field.
            var fileUrl = jsonResponse["packId"]?.ToString();

            return fileUrl;
        }
        catch (Exception e)
        {
            Log.Error(e, $"文件上传失败");
        }

        return null;
    }
}
