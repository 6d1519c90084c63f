/*
 * Holds six settable strings and does nothing with them; any property not assigned stays null.
 */
namespace Common.Helpers;

public class SentryScopeParams
{
    public string Process { get; set; }
    public string CPU { get; set; }
    public string GPU { get; set; }
    public string DeviceId { get; set; }
    public string DevVersion { get; set; }
    public string UserId { get; set; }
}
