namespace Common.Net;

/// <summary>
/// Result of an API call: the server's (or client's) code and message, the HTTP status and, on
/// success, the data. Code 0 is success; the JSON error bodies carry the same Code and Message.
/// </summary>
public class ApiResponse<T>
{
    public int Code { get; set; }
    public string Message { get; set; }
    public int HttpCode { get; set; }
    public string ExceptionMsg { get; set; }
    public T Data { get; set; }

    public int ErrCode => Code;
    public string ErrMsg => Message;
    public bool IsSuccess => Code == 0;

    public ApiResponse(int code, string msg, int httpCode)
    {
        Code = code;
        Message = msg;
        HttpCode = httpCode;
    }

    public ApiResponse(int code, string msg, int httpCode, T data) : this(code, msg, httpCode)
    {
        Data = data;
    }
}
