using ElbeLix.Net.Push;
using ElbeLix.Services;
using ElbeLix.Services.ShareRecord;
using Microsoft.Extensions.DependencyInjection;

namespace ElbeLix;

/// <summary>
/// Registrations of the background jobs' services (push, notifications, share clips, logs, game
/// accounts); App's container calls this once.
/// </summary>
internal static class AppJobServices
{
    public static IServiceCollection AddJobServices(this IServiceCollection services)
    {
        return services.
            AddSingleton<EventBusService>().
            AddSingleton<PushService>().
            AddSingleton<PushMessageHandleService>().
            AddSingleton<PushNotificationService>().
            AddSingleton<NotificationService>().
            AddSingleton<TraceReportService>().
            AddSingleton<DefaultUploadService>().
            AddSingleton<GameAccountService>().
            AddSingleton<ShareRecordVideoService>();
    }
}
