using Common.Extensions;
using System.Text;

namespace Common.Net;

public static class HttpRequestMessageExtensions
{
    /// <summary>
    /// 设置json格式的content
    /// </summary>
    public static HttpRequestMessage WithJsonContent(this HttpRequestMessage message, object data)
    {
        message.Content = new StringContent(data.JsonStringify(), Encoding.UTF8, "application/json");
        return message;
    }

    /// <summary>
    /// The copy shares the same Content instance rather than duplicating the body, so disposing
    /// either message affects both.
    /// </summary>
    public static HttpRequestMessage Clone(this HttpRequestMessage req)
    {
        var clone = new HttpRequestMessage(req.Method, req.RequestUri)
        {
            Content = req.Content,
            Version = req.Version
        };
        //https://stackoverflow.com/a/16415449
        foreach (var option in req.Options)
            clone.Options.Set(new HttpRequestOptionsKey<object?>(option.Key), option.Value);

        // TryAddWithoutValidation keeps header values exactly as they are, even ones the typed
        // setters would reject. Content headers travel with the shared Content.
        foreach (var header in req.Headers)
            clone.Headers.TryAddWithoutValidation(header.Key, header.Value);

        return clone;
    }
}
