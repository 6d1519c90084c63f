namespace ElbeLix.Services;

/// <summary>
/// Upload-token parameters of the log upload: the upload scene and the file format.
/// </summary>
internal static class Consts
{
    public const string LogUploadFileKeyV1 = "client_log";

    public const string LogUploadFilePrefix = "zip";
}
