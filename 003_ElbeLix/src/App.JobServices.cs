using ElbeLix.Services;
using ElbeLix.Services.ShareRecord;
using Microsoft.Extensions.DependencyInjection;

namespace ElbeLix;

/// <summary>
/// Registrations of the background jobs' services (toasts, share clips); App's container calls this once.
/// </summary>
internal static class AppJobServices
{
    public static IServiceCollection AddJobServices(this IServiceCollection services)
    {
        return services.
            AddSingleton<NotificationService>();
    }
}
