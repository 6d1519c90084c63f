using Common.Models;

namespace Common.Interface;

/// <summary>
/// The signed-in user's profile and payment summary as stored in the user info file.
/// </summary>
public interface IUserInfoReader
{
    string GetPhoneNumber();
    bool IsVip();
    DateTime GetFirstOrderTime();
    DateTime GetLastOrderTime();
    int CumulativePayment();
    int CumulativeOrder();
    bool IsCreator();
    MeUserInfoResp GetMeUserInfo();
    void Refresh();
}
