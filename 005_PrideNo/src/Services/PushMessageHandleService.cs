using Common.Extensions;
using Common.UI.Utils;
using Common.Utils;
using PrideNo.Gui.ViewModels;
using PrideNo.Helpers;
using PrideNo.Net.Push;
using Serilog;

namespace PrideNo.Services;

/// <summary>
/// Turns a push message (its op and data text, handed over by <see cref="PushService"/>'s
/// OpMessageHandler) into its push-data model: a log request, an error and a paid order are
/// acted on here; the others are posted on the event bus, where the OnEvent handlers take them
/// (AppLifeCycle: <see cref="ResultPushData"/>; WallpaperItemViewModel: <see cref="StaticCoverData"/>;
/// HarmonizationService: <see cref="HarmonizationPushData"/>).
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
        switch (Parse(op, data))
        {
            case null:
                return;
            case UploadLogData log:
                // The server asks for this user's logs of a time window (Unix seconds).
                _ = App.GetService<TraceReportService>().UploadUserLogsAsync(log.UserId,
                    TimeUtils.FromTimeStampInS(log.StartTime), TimeUtils.FromTimeStampInS(log.EndTime));
                return;
            case ErrorPushData error:
                ToastsHelper.ShowMainError(error.ErrMsg);
                return;
            case OrderPaidData:
                // A paid order changes the user's payment totals.
                App.GetService<UserViewModel>().RefreshMeInfoCommand.TryExecuteAsync();
                return;
            case var pushData:
                _eventBus.PostEvent(pushData);
                return;
        }
    }
}
