using Common.Extensions;
using Common.Helpers;

namespace Common.Utils;

/// <summary>
/// The GPU's render-API support as the engine player records it in the config registry (device,
/// Vulkan version, DirectX support). Nothing is probed here: with no values stored the support is
/// unknown (null).
/// </summary>
public static class VulkanUtils
{
    public class VulkanVersion
    {
        public uint Major { get; set; }
        public uint Minor { get; set; }
        public uint Patch { get; set; }
        public string DeviceID { get; set; } = string.Empty;
    }

    public class DxVersionInfo
    {
        public bool Support { get; set; }
    }

    public class RenderApiVersion
    {
        public VulkanVersion VulkanVersion { get; set; } = new();
        public DxVersionInfo DxVersion { get; set; } = new();
    }

    public static string DeviceName { get; private set; } = string.Empty;
    public static string DeviceType { get; private set; } = string.Empty;
    public static string DeviceID { get; private set; } = string.Empty;
    public static string VulkanApiVersion { get; private set; } = string.Empty;
    public static string DirectXApiVersion { get; private set; } = string.Empty;
    public static bool SupportDX12 { get; private set; }

    /// <summary>The last support read, as one line for logs.</summary>
    public static string VulkanInfo => $"{DeviceName}|{DeviceType}|{DeviceID}|{VulkanApiVersion}|{DirectXApiVersion}|{SupportDX12}";

    public static Task<RenderApiVersion?> GetSupportRenderApiVersion()
    {
        var vulkanApi = RegistryHelper.GetConfigRegistryValue("VulkanApiVersion").SafeString();
        var directX = RegistryHelper.GetConfigRegistryValue("DirectXApiVersion").SafeString();
        if (string.IsNullOrEmpty(vulkanApi) && string.IsNullOrEmpty(directX))
        {
            return Task.FromResult<RenderApiVersion?>(null);
        }

        DeviceName = RegistryHelper.GetConfigRegistryValue("DeviceName").SafeString();
        DeviceType = RegistryHelper.GetConfigRegistryValue("DeviceType").SafeString();
        DeviceID = RegistryHelper.GetConfigRegistryValue("DeviceID").SafeString();
        VulkanApiVersion = vulkanApi;
        DirectXApiVersion = directX;
        SupportDX12 = RegistryHelper.GetConfigRegistryValue("SupportDX12").SafeBool();
        var parts = vulkanApi.Split('.');
        var result = new RenderApiVersion
        {
            VulkanVersion = new VulkanVersion
            {
                Major = (uint)(parts.Length > 0 ? parts[0].SafeInt() : 0),
                Minor = (uint)(parts.Length > 1 ? parts[1].SafeInt() : 0),
                Patch = (uint)(parts.Length > 2 ? parts[2].SafeInt() : 0),
                DeviceID = DeviceID
            },
            DxVersion = new DxVersionInfo { Support = !string.IsNullOrEmpty(directX) }
        };
        return Task.FromResult<RenderApiVersion?>(result);
    }
}
