/*
 * Pairs a numeric code and message with an optional payload, serialized under the JSON keys code,
 * err_msg and data; Success uses code 0 with "200 ok", and Error carries no data.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Common.Rpc.Models;

public class RpcResponse
{
    public RpcResponse()
    {
    }

    public RpcResponse(int code, string errMsg, object? data = null)
    {
        Code = code;
        // A null errMsg is turned into an empty string, so this constructor never leaves ErrMsg
        // null.
        ErrMsg = errMsg ?? string.Empty;
        Data = data;
    }

    [JsonProperty("code")] public int Code { get; set; }

    [JsonProperty("err_msg")] public string ErrMsg { get; set; } = string.Empty;

    [JsonProperty("data")] public object? Data { get; set; }
    
    public static RpcResponse Success(object? data = null)
    {
        return new RpcResponse(0, "200 ok", data);
    }

    public static RpcResponse Error(int code, string errMsg)
    {
        return new RpcResponse(code, errMsg);
    }
}
