using Common.Extensions;
using PrideNo.Net.Push;
using Serilog;

namespace PrideNo.Services;

/// <summary>
/// Turns a push message (its op and data text, handed over by <see cref="PushService"/>'s
/// OpMessageHandler) into its push-data model and posts it on the event bus, where the
/// OnEvent handlers (e.g. AppLifeCycle for <see cref="ResultPushData"/>) take it.
/// </summary>
public class PushMessageHandleService
{
    private readonly EventBusService _eventBus;

    public PushMessageHandleService(EventBusService eventBus)
    {
        _eventBus = eventBus;
    }

    private static object Parse(string op, string data)
    {
        try
        {
            switch (op)
            {
                case PushOperations.ERROR: return data.JsonToObject<ErrorPushData>();
                case PushOperations.RESULT: return data.JsonToObject<ResultPushData>();
                case PushOperations.ORDER_PAID: return data.JsonToObject<OrderPaidData>();
                case PushOperations.UPLOAD_LOG: return data.JsonToObject<UploadLogData>();
                case PushOperations.STATIC_COVER_READY: return data.JsonToObject<StaticCoverData>();
                case PushOperations.HARMONIZATION: return data.JsonToObject<HarmonizationPushData>();
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to parse push data of {Op}: {Data}", op, data);
        }
        return null;
    }

    public void HandleMessage(string op, string data)
    {
        var pushData = Parse(op, data);
        if (pushData == null)
        {
            return;
        }
        _eventBus.PostEvent(pushData);
    }
}
