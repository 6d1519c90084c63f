namespace ElbeLix;

/// <summary>
/// Hidden-string table DDConst. Its texts are not part of this source; each constant is a placeholder
/// made from its own name, so values stay distinct and stable.
/// </summary>
internal static class DDConst
{
    public const string CLOUD_MUSIC_FLAG = "DDConst.CLOUD_MUSIC_FLAG";

    public const string CLOUD_MUSIC_FLAG_V2 = "DDConst.CLOUD_MUSIC_FLAG_V2";
}
