namespace ElbeLix;

/// <summary>
/// Hidden-string table RegistryKeyDefinitions. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable.
/// </summary>
internal static class RegistryKeyDefinitions
{
    public const string D3d12BufferProcessMode = "RegistryKeyDefinitions.D3d12BufferProcessMode";

    public const string DxVersion = "RegistryKeyDefinitions.DxVersion";

    public const string EnableD3D12 = "RegistryKeyDefinitions.EnableD3D12";

    public const string EnableInputHook = "RegistryKeyDefinitions.EnableInputHook";

    public const string EnableMirrorScene = "RegistryKeyDefinitions.EnableMirrorScene";

    public const string EnableRpcMode = "RegistryKeyDefinitions.EnableRpcMode";

    public const string EnginePlayerExitCode = "RegistryKeyDefinitions.EnginePlayerExitCode";

    public const string EngineStartMode = "RegistryKeyDefinitions.EngineStartMode";

    public const string MirrorScreenCount = "RegistryKeyDefinitions.MirrorScreenCount";

    public const string VideoPlayMode = "RegistryKeyDefinitions.VideoPlayMode";

    public const string WpChangeErrorRet = "RegistryKeyDefinitions.WpChangeErrorRet";

    public const string SessionChangeReason = "RegistryKeyDefinitions.SessionChangeReason";
}
