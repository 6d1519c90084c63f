namespace Common.Interface;

/// <summary>
/// Config.Net settings interface over settings.json: each property is one key of the file.
/// </summary>
public interface ITokenInfoSettings
{
    string DeviceId { get; set; }
    string UserId { get; set; }
    string Token { get; set; }
    string Encrypt { get; set; }
    long RegisterTime { get; set; }
    string Phone { get; set; }
    bool IsNew { get; set; }
    bool Debug { get; set; }
    string UUOnceToken { get; set; }
    string VisitorId { get; set; }
    string VisitorToken { get; set; }
}
