namespace PrideNo.Net.Push;

/// <summary>
/// Request operations a <see cref="ResultPushData"/> answers (its <c>ReqOp</c>). The server's
/// operation names are not in the repository: placeholders made from their own keys.
/// </summary>
public static class MessageCode
{
    public static class Op
    {
        public const string UserLogsUploadTrigger = "MessageCode.Op.UserLogsUploadTrigger";
    }
}
