using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Common.Net;

namespace PrideNo.Net
{
    /// <summary>
    /// The request forms EngineClient.cs calls (host + Constants.*Path, Get/Post/Put/Patch/Delete),
    /// built on BaseClient.SendAsync: an argument dictionary becomes the query string, a body is sent
    /// as JSON (a string as it is), a client type goes into the "wep-client-type" header, and the
    /// user's token, or else the visitor's, when there is one, is carried as the bearer token.
    /// </summary>
    public partial class EngineClient
    {
        /// <summary>The configured server the request paths are relative to.</summary>
        private readonly string host;

        private Task<ApiResponse<T>> Get<T>(string url, Dictionary<string, object> args = null, string clientType = null)
            => Send<T>(HttpMethod.Get, url, null, args, clientType);

        private Task<ApiResponse<T>> Post<T>(string url, object data = null, Dictionary<string, object> args = null, string clientType = null)
            => Send<T>(HttpMethod.Post, url, data, args, clientType);

        private Task<ApiResponse<T>> Put<T>(string url, object data = null, Dictionary<string, object> args = null, string clientType = null)
            => Send<T>(HttpMethod.Put, url, data, args, clientType);

        private Task<ApiResponse<T>> Patch<T>(string url, object data = null, Dictionary<string, object> args = null, string clientType = null)
            => Send<T>(HttpMethod.Patch, url, data, args, clientType);

        private Task<ApiResponse<T>> Delete<T>(string url, Dictionary<string, object> args = null, string clientType = null)
            => Send<T>(HttpMethod.Delete, url, null, args, clientType);

        private Task<ApiResponse<T>> Send<T>(HttpMethod method, string url, object data, Dictionary<string, object> args, string clientType)
        {
            if (args != null && args.Count > 0)
            {
                var query = string.Join("&", args.Select(a => a.Key + "=" + Uri.EscapeDataString(QueryValue(a.Value))));
                url += (url.Contains('?') ? "&" : "?") + query;
            }
            var request = new HttpRequestMessage(method, url);
            if (data is string json)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            else if (data != null)
                request.WithJsonContent(data);
            if (clientType != null)
                request.Headers.TryAddWithoutValidation("wep-client-type", clientType);
            var token = userTokenReader.GetToken();
            if (string.IsNullOrEmpty(token)) token = userTokenReader.GetVisitorToken();
            if (!string.IsNullOrEmpty(token))
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return SendAsync<T>(request);
        }

        private static string QueryValue(object value) => value switch
        {
            null => string.Empty,
            bool b => b ? "true" : "false",
            _ => Convert.ToString(value, CultureInfo.InvariantCulture),
        };
    }
}
