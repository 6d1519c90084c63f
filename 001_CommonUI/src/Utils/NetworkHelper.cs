/*
 * Finds the network interface that carries the default IPv4 gateway, reports whether it looks like
 * WiFi, and caches its MAC address. GetActiveNetworkInterface relies on GetDefaultGatewayAddress,
 * and both IsCurrentConnectionWiFi and GetMacAddress build on it. The shared instance subscribes
 * to system network events when it is created. An availability change clears the cached MAC and
 * raises NetworkChanged, while an address change is only logged.
 */
using Common.Extensions;
using Resources;
using Serilog;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Common.UI.Utils;

/// <summary>
/// Url：https://learn.microsoft.com/en-us/dotnet/api/system.net.networkinformation.networkchange?view=net-5.0
/// </summary>
public class NetworkHelper
{
    /// <summary>
    /// Carries IsAvailable from the system availability event.
    /// </summary>
    public event EventHandler<bool>? NetworkChanged;
    private static readonly NetworkHelper _instance = new();

    /// <summary>
    /// Each construction adds one more subscription to the static system events.
    /// </summary>
    protected NetworkHelper()
    {
        NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
        NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
    }

    ~NetworkHelper()
    {
    }

    public static NetworkHelper Instance => _instance;

    /// <summary>
    /// 判断是否处于无线网络状态
    /// </summary>
    /// <returns>true为WiFi连接，false为网线连接</returns>
    public bool IsWifiConncted()
    {
        return IsCurrentConnectionWiFi(); ;
    }
    /// <summary>
    /// 检查当前网络连接是否为 WiFi
    /// </summary>
    /// <returns>如果当前网络是 WiFi 则返回 true，否则返回 false</returns>
    public static bool IsCurrentConnectionWiFi()
    {
        try
        {
            var activeInterface = GetActiveNetworkInterface();
            // A null interface, meaning no gateway or a failed lookup, is reported as not WiFi.
            return activeInterface != null && IsWiFiInterface(activeInterface);
        }
        catch (Exception ex)
        {
            // Any exception yields false, the same answer as a wired connection.
            Log.Error(TextResources.GetText222() + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// 获取当前活动的网络接口（处理双网卡情况）
    /// </summary>
    private static NetworkInterface? GetActiveNetworkInterface()
    {
        try
        {
            // 获取默认网关地址
            var gatewayAddress = GetDefaultGatewayAddress();
            // Without a gateway no interface is returned, not even the fallback below.
            if (gatewayAddress == null)
            {
                return null;
            }

            // 查找包含默认网关的网络接口
            var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => ni.OperationalStatus == OperationalStatus.Up);

            foreach (var ni in networkInterfaces)
            {
                var ipProperties = ni.GetIPProperties();
                var hasGateway = ipProperties.GatewayAddresses
                    .Any(ga => ga.Address.Equals(gatewayAddress));

                if (hasGateway)
                {
                    return ni;
                }
            }

            // 如果没有找到匹配的网关接口，返回第一个活动接口
            return networkInterfaces.FirstOrDefault();
        }
        catch
        {
            return null;
        }
    }
    /// <summary>
    /// 获取默认网关地址
    /// </summary>
    private static IPAddress? GetDefaultGatewayAddress()
    {
        try
        {
            // 获取所有活动网络接口
            var networkInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => ni.OperationalStatus == OperationalStatus.Up &&
                            ni.NetworkInterfaceType != NetworkInterfaceType.Loopback);

            foreach (var ni in networkInterfaces)
            {
                var ipProperties = ni.GetIPProperties();
                var gateway = ipProperties.GatewayAddresses
                    .Where(ga => ga.Address.AddressFamily == AddressFamily.InterNetwork) // IPv4
                    .FirstOrDefault(ga => !ga.Address.Equals(IPAddress.Any));

                if (gateway != null)
                {
                    return gateway.Address;
                }
            }

            return null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// 判断网络接口是否为 WiFi
    /// </summary>
    private static bool IsWiFiInterface(NetworkInterface ni)
    {
        // 明确是无线接口
        if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
        {
            return true;
        }

        // 通过名称和描述判断
        string name = ni.Name.ToLowerInvariant();
        // Keywords are matched against lowercased text, so a keyword matches only through its
        // lowercase characters.
        string desc = ni.Description.ToLowerInvariant();

        // WiFi 关键词列表
        string[] wifiKeywords = { TextResources.GetText223(), TextResources.GetText224(), TextResources.GetText225(), TextResources.GetText226(), TextResources.GetText227() };
        // A substring hit in either the name or the description counts, so an interface of another
        // type can still be classed as WiFi.
        return wifiKeywords.Any(keyword =>
            name.Contains(keyword) || desc.Contains(keyword));
    }


    private string? _macAddress;

    public string? GetMacAddress()
    {
        // A failed lookup leaves the cache empty, so later calls retry.
        if (_macAddress.IsNullOrEmpty())
        {
            var nic = GetActiveNetworkInterface();
            if (nic != null)
            {
                _macAddress = nic.GetPhysicalAddress().ToString();
            }
        }
        return _macAddress;
    }



    private void ReleaseMacAddress(bool isAvaiable)
    {
        _macAddress = null;
        // The cache is cleared before subscribers run, so a handler that calls GetMacAddress gets
        // a fresh lookup.
        NetworkChanged?.Invoke(this, isAvaiable);
    }

    private void NetworkChange_NetworkAddressChanged(object? sender, EventArgs e)
    {
        // The cached MAC is kept until the next availability change.
        Log.Information(TextResources.GetText220());
    }

    private void NetworkChange_NetworkAvailabilityChanged(object? sender, NetworkAvailabilityEventArgs e)
    {
        Log.Information(TextResources.GetText221());
        ReleaseMacAddress(e.IsAvailable);
    }

}
