using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using UiApp = global::PrideNo.App;

namespace Client.Tests.PrideNoApp;

/// <summary>
/// App's static container (App.appHost) against what the client's code asks App.GetService for. The
/// list is read from PrideNo.dll itself: every instantiation App.GetService&lt;T&gt;() or
/// GetService&lt;I, T&gt;() that any method, lambda or async body uses.
/// </summary>
public class ServiceContainerTests
{
    /// <summary>
    /// Registered but not built here, because building them creates WinUI objects or calls Windows
    /// (the WinUI runtime is Windows-only): windows and pages (Window, DependencyObject) by their base
    /// type, and the services below. For these only the registration is checked.
    /// </summary>
    private static readonly HashSet<Type> NotBuiltHere =
    [
        // DisplayService (010) reads the screens through WinForms' Screen in its constructor.
        typeof(global::Common.Interface.IDisplayService),
        // These read IDisplayService while they are built: EngineClient (DeviceInfoHelper.DisplayWidth for
        // its resolution header), AppSettingsViewModel (RefreshSettings), WallpaperService (a constructor argument).
        typeof(global::PrideNo.Net.EngineClient),
        typeof(global::PrideNo.Gui.ViewModels.AppSettingsViewModel),
        typeof(global::WallpaperRender.Interface.IWallpaperService),
    ];

    private static IEnumerable<MethodInfo> GetServiceCalls()
    {
        var module = typeof(UiApp).Module;
        using var pe = new PEReader(File.OpenRead(typeof(UiApp).Assembly.Location));
        var rows = pe.GetMetadataReader().GetTableRowCount(TableIndex.MethodSpec);
        for (var row = 1; row <= rows; row++)
        {
            MethodBase method;
            try
            {
                method = module.ResolveMethod(MetadataTokens.GetToken(MetadataTokens.MethodSpecificationHandle(row)));
            }
            catch (ArgumentException)
            {
                continue; // an instantiation over an open type parameter (App's own GetService<I, T> body)
            }
            if (method is MethodInfo info && info.DeclaringType == typeof(UiApp) && info.Name == nameof(UiApp.GetService)
                && !info.ContainsGenericParameters)
            {
                yield return info;
            }
        }
    }

    private static bool IsWinUi(Type type) =>
        typeof(Microsoft.UI.Xaml.Window).IsAssignableFrom(type) || typeof(Microsoft.UI.Xaml.DependencyObject).IsAssignableFrom(type);

    [Fact]
    public void GetService_resolves_every_service_the_code_asks_for()
    {
        var calls = GetServiceCalls().ToList();
        Assert.NotEmpty(calls);
        var registered = UiApp.GetService<IServiceProviderIsService>();
        var failures = new List<string>();
        foreach (var call in calls)
        {
            var service = call.GetGenericArguments()[0];
            if (!registered.IsService(service))
            {
                failures.Add($"{call}: {service} is not registered");
                continue;
            }
            if (IsWinUi(service) || NotBuiltHere.Contains(service))
            {
                continue;
            }
            try
            {
                call.Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                failures.Add($"{call}: {e.InnerException!.GetType().Name}: {e.InnerException.Message}");
            }
        }
        Assert.True(failures.Count == 0, string.Join("\n", failures));
    }
}
