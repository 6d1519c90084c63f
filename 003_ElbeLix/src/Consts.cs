namespace ElbeLix;

/// <summary>
/// Upload scene and format the log archives are requested under (PostUploadTokens).
/// </summary>
internal static class Consts
{
    public const string LogUploadFileKeyV1 = "log";

    public const string LogUploadFilePrefix = "zip";
}
