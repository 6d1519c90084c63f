namespace Common.Rpc.Models;

/// <summary>
/// Answer of the scene engine player to an RPC call: a code (0 = success), its message and the
/// call's data.
/// </summary>
public class EngineRpcResp
{
    public int Code { get; set; }

    public string ErrMsg { get; set; }

    public object Data { get; set; }
}
