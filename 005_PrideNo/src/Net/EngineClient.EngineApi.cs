using System.Linq;
using Common.Extensions;

namespace PrideNo.Net
{
    public partial class EngineClient : Common.Net.BaseClient
    {
        /// <summary>
        /// HTTP client for engine/api/productions endpoint
        /// </summary>
        /// <param name="sort">Sort type</param>
        /// <param name="limit">Number of results to return per page</param>
        /// <param name="page">Page number</param>
        /// <param name="FilterSfw">Filter SFW (Safe For Work)</param>
        /// <param name="FilterType">Filter type</param>
        /// <param name="FilterTag">Filter tag</param>
        /// <returns>ApiResponse containing ProductionsResp</returns>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<PrideNo.Models.ProductionsResp?>> ProductionsAsync(
            int sort,
            int limit,
            int page,
            string? FilterSfw = null,
            string? FilterType = null,
            string? FilterTag = null)
        {
            // Dictionary.Add throws on a duplicate key. The EngineApis names added below must
            // therefore stay distinct from each other.
            var queryParams = new System.Collections.Generic.Dictionary<string, object>();
            
            // 必需参数
            queryParams.Add(Net.EngineApis.sort, sort);
            queryParams.Add(Net.EngineApis.limit, limit);
            queryParams.Add(Net.EngineApis.page, page);
            
            // 可选参数
            if (!FilterSfw.IsNullOrEmpty())
            {
                // Null and empty filters are both left out. An empty string is therefore never
                // sent as a filter value.
                queryParams.Add(Net.EngineApis.filter_sfw, FilterSfw);
            }
            if (!FilterType.IsNullOrEmpty())
            {
                queryParams.Add(Net.EngineApis.filter_type, FilterType);
            }
            if (!FilterTag.IsNullOrEmpty())
            {
                queryParams.Add(Net.EngineApis.filter_tag, FilterTag);
            }

            // Each pair is rendered as key=value with the value's ToString and joined with
            // EngineApis.symbol. Filters that were skipped leave no empty pair behind.
            string path = $"{Net.PublicEngineApis.productions}?{string.Join(Net.EngineApis.symbol, queryParams.Select(kvp => $"{kvp.Key}={kvp.Value}").ToArray())}";
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, path);
            return await SendAsync<PrideNo.Models.ProductionsResp>(req, retry: 0);
        }

        /// <summary>
        /// HTTP client for engine/productions endpoint
        /// </summary>
        /// <param name="page">Page number</param>
        /// <param name="limit">Number of results to return per page</param>
        /// <returns>ApiResponse containing ProductionsResp</returns>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<PrideNo.Models.ProductionsResp?>> VisitorProductionsAsync(
            int page,
            int limit)
        {
            // The guest listing always sends page and limit in that order and never adds filter or
            // sort parameters. VisitorApi then wraps the finished path.
            string path = $"{Net.PublicEngineApis.productions}?{Net.EngineApis.page}={page}&{Net.EngineApis.limit}={limit}";
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, VisitorApi(path));
            return await SendAsync<PrideNo.Models.ProductionsResp>(req, retry: 0);
        }

        /// <summary>
        /// HTTP client for engine/collectionFile endpoint
        /// </summary>
        /// <param name="id">Wallpaper ID</param>
        /// <returns>ApiResponse containing JObject</returns>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<Newtonsoft.Json.Linq.JObject?>> CollectionFile(
            string id)
        {
            // The id goes between the collectionFile prefix and the fullJsonPath suffix with
            // nothing in between. An empty id produces the prefix immediately followed by the
            // suffix.
            string path = $"{Net.EngineApis.collectionFile}{id}{Net.EngineApis.fullJsonPath}";
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, path);
            return await SendAsync<Newtonsoft.Json.Linq.JObject>(req, retry: 0);
        }

        /// <summary>
        /// HTTP client for engine/harmonizationCurrentTask endpoint
        /// </summary>
        /// <returns>ApiResponse containing HarmonizationCurrentTaskResp</returns>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<PrideNo.Models.HarmonizationCurrentTaskResp?>> HarmonizationCurrentTask()
        {
            // AutoApi wraps this private endpoint. The fpTicket and batchQuery endpoints are used
            // without any wrapper.
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, AutoApi(Net.PrivateEngineApis.harmonizationCurrentTask));
            return await SendAsync<PrideNo.Models.HarmonizationCurrentTaskResp>(req, retry: 0);
        }

        /// <summary>
        /// HTTP client for engine/harmonizationTask endpoint
        /// </summary>
        /// <param name="id">Wallpaper ID</param>
        /// <returns>ApiResponse containing HarmonizationTaskResp</returns>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<PrideNo.Models.HarmonizationTaskResp?>> HarmonizationTask(
            string id)
        {
            // The id is appended directly after harmonizationTask with no separator added here.
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, AutoApi($"{Net.PrivateEngineApis.harmonizationTask}{id}"));
            return await SendAsync<PrideNo.Models.HarmonizationTaskResp>(req, retry: 0);
        }

        /// <summary>
        /// HTTP client for engine/fp_ticket endpoint
        /// </summary>
        /// <returns>ApiResponse containing GetFpTicketResp</returns>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<PrideNo.Models.GetFpTicketResp?>> GetFpTicketAsync()
        {
            // This POST carries no body, so the fingerprint ticket depends only on the endpoint
            // and on whatever the base client adds to the request.
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, Net.PrivateEngineApis.fpTicket);
            return await SendAsync<PrideNo.Models.GetFpTicketResp>(req, retry: 0);
        }

        /// <summary>
        /// HTTP client for engine/hotSearchs endpoint
        /// </summary>
        /// <returns>ApiResponse containing HotSearchsResp</returns>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<PrideNo.Models.HotSearchsResp?>> HotSearchsAsync()
        {
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, Net.PublicEngineApis.hotSearchs);
            return await SendAsync<PrideNo.Models.HotSearchsResp>(req, retry: 0);
        }

        /// <summary>
        /// HTTP client for engine/ecryptkey endpoint
        /// </summary>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<Common.Models.EcryptkeyResp?>> VisitorGetEcryptkeyAsync(
            string st,
            string value,
            bool cors = false,
            bool jsonp = false)
        {
            // When both flags are set, jsonp wins because the next line overwrites the choice.
            // When neither is set, the query falls back to queryPg. Only one of the three query
            // names is ever sent.
            var Qs = cors ? Net.EngineApis.queryCors : Net.EngineApis.queryPg;
            Qs = jsonp ? Net.EngineApis.queryJsonp : Qs;
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, VisitorApi($"{Net.EngineApis.ecryptkey}?{Net.EngineApis.queryKey}={st}&{Qs}={value}"));
            // This call passes 5 as the type, while every other method in this class passes 0.
            // Keep the value as it is when copying this method as a template.
            return await SendAsync<Common.Models.EcryptkeyResp>(req, 5);
        }

        /// <summary>
        /// Posts a batch of keys and returns the values mapped to each of them
        /// </summary>
        /// <param name="keys">Keys to look up</param>
        /// <returns>ApiResponse containing the mapped values</returns>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>?>> BatchQueryAsync(
            string[] keys)
        {
            // The body is a JSON object with a single entry that holds the whole keys array. An
            // empty array is still posted as an empty list rather than being skipped.
            var req = Common.Net.HttpRequestMessageExtensions.WithJsonContent(
                new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, Net.PrivateEngineApis.batchQuery),
                new System.Collections.Generic.Dictionary<string, object> { { Net.EngineApis.keys, keys } });
            // The result is keyed first by each requested key and then by field name. Keys the
            // server does not return will be absent from the outer dictionary.
            return await SendAsync<System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, string>>>(req, retry: 0);
        }

        /// <summary>
        /// Gets the engine settings
        /// </summary>
        /// <returns>ApiResponse containing the settings</returns>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<System.Collections.Generic.Dictionary<string, object>?>> GetEngineSettingsAsync()
        {
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, AutoApi(Net.PrivateEngineApis.engineSettings));
            // Setting values come back as plain objects. Callers have to convert each value to the
            // type they expect.
            return await SendAsync<System.Collections.Generic.Dictionary<string, object>>(req, retry: 0);
        }

        /// <summary>
        /// Sends a query built from three values
        /// </summary>
        /// <returns>ApiResponse containing the result</returns>
        public async System.Threading.Tasks.Task<Common.Net.ApiResponse<System.Collections.Generic.Dictionary<string, object>?>> QueryAsync(
            string first,
            string second,
            string third)
        {
            // The three values are placed in a fixed order after their matching prefixes. Swapping
            // the arguments changes which segment each value lands in.
            string path = $"{Net.EngineApis.queryFirst}{first}{Net.EngineApis.querySecond}{second}{Net.EngineApis.queryThird}{third}";
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, path);
            return await SendAsync<System.Collections.Generic.Dictionary<string, object>>(req, retry: 0);
        }
    }
}
