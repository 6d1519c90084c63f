using Common.Models;

namespace Common.Interface;

/// <summary>
/// Device id, user and visitor tokens as stored in the settings file.
/// </summary>
public interface IUserTokenReader
{
    void Refresh();
    bool TryRefresh();
    void ClearVisitorInfo();
    bool IsVisitor();
    bool IsLogin();
    string GetDeviceId();
    string GetVisitorId();
    string GetUserId();
    string GetToken();
    string GetUUOnceToken();
    string GetVisitorToken();
    TokenInfoResp GetTokenInfo();
    VisitorInfoResp GetVisitorInfo();
}
